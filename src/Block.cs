/*
 * Holds one movable piece: its position, per-call velocity, an alive flag and an integer code that
 * picks its sprite. Callers advance it with UpdateBlock or the half-speed UpdateBlockInAlarm, may
 * overwrite either coordinate, retire it with KillBlock and render it through DrawBlock, which
 * maps the code to a texture held by ScreenManager.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace KollectivXbox360
{
	class Block
	{
		#region Fields

		Vector2 _blockPos;
		float _blockVelocityX;
		float _blockVelocityY;
		bool _blockAlive;
		/// <summary>
		/// Sprite code: 1 to 7 pick ScreenManager.block[0] to block[6], and 10 to 14 pick the
		/// special textures in DrawBlock; any other value draws nothing.
		/// </summary>
		int _blockColor;

		#endregion
		#region Initialization Methods

		/// <summary>
		/// Creates a live block with the caller's sprite code, stored without range checking.
		/// </summary>
		public Block(Vector2 pos, float xVel, float yVel, int col)
		{
			_blockPos = pos;
			_blockVelocityX = xVel;
			_blockVelocityY = yVel;
			_blockColor = col;
			_blockAlive = true;
		}

		public Block(Vector2 pos, float xVel, float yVel, bool Bomb)
		{
			_blockPos = pos;
			_blockVelocityX = xVel;
			_blockVelocityY = yVel;
			// A first roll below 98 adds the truncated second roll to 10, so a second roll of 2.7
			// gives 12 (ClusterBomb); otherwise the code is 14.
			int roll = (int)GameplayScreen.RandomBetween(0, 100);
			if (roll < 98)
			{
				int bombType = (int)GameplayScreen.RandomBetween(0, 4);
				_blockColor = 10 + bombType;
			}
			else
			{
				_blockColor = 14;
			}
			_blockAlive = true;
		}

		#endregion
		#region Get Methods

		public Vector2 GetBlockPosition()
		{
			return _blockPos;
		}

		public float GetBlockVelocityX()
		{
			return _blockVelocityX;
		}

		public float GetBlockVelocityY()
		{
			return _blockVelocityY;
		}

		public int GetBlockColor()
		{
			return _blockColor;
		}

		public bool GetBlockAlive()
		{
			return _blockAlive;
		}

		#endregion
		#region Set Methods

		public void SetBlockPositionY(float newY)
		{
			_blockPos.Y = newY;
		}

		public void SetBlockPositionX(float newX)
		{
			_blockPos.X = newX;
		}

		public void KillBlock()
		{
			_blockAlive = false;
		}

		#endregion
		#region General Methods

		/// <summary>
		/// Moves by the full velocity once per call, with no scaling by elapsed time, so speed
		/// depends on how often the caller updates; velocity (4, -2) takes (100, 50) to (104, 48).
		/// </summary>
		public void UpdateBlock()
		{
			_blockPos.X += _blockVelocityX;
			_blockPos.Y += _blockVelocityY;
		}

		/// <summary>
		/// Same step at half velocity: with (4, -2) the block moves by (2, -1) per call.
		/// </summary>
		public void UpdateBlockInAlarm()
		{
			_blockPos.X += (_blockVelocityX / 2.0f);
			_blockPos.Y += (_blockVelocityY / 2.0f);
		}

		/// <summary>
		/// Every case draws with opaque white at the block's top-left position; codes 8, 9 and
		/// values outside 1 to 14 fall to default and draw nothing.
		/// </summary>
		public void DrawBlock(SpriteBatch sb)
		{
			switch (_blockColor)
			{
				//Color.Red
				case 1:
					sb.Draw(ScreenManager.block[0], _blockPos, new Color(255, 255, 255, 255));
					break;

				//Color.Orange
				case 2:
					sb.Draw(ScreenManager.block[1], _blockPos, new Color(255, 255, 255, 255));
					break;

				//Color.Blue
				case 3:
					sb.Draw(ScreenManager.block[2], _blockPos, new Color(255, 255, 255, 255));
					break;

				//Color.Green
				case 4:
					sb.Draw(ScreenManager.block[3], _blockPos, new Color(255, 255, 255, 255));
					break;

				//Color.Magenta
				case 5:
					sb.Draw(ScreenManager.block[4], _blockPos, new Color(255, 255, 255, 255));
					break;

				//Color.Cyan
				case 6:
					sb.Draw(ScreenManager.block[5], _blockPos, new Color(255, 255, 255, 255));
					break;

				//Color.Yellow
				case 7:
					sb.Draw(ScreenManager.block[6], _blockPos, new Color(255, 255, 255, 255));
					break;

				//Torpedo
				case 10:
					sb.Draw(ScreenManager.Torpedo, _blockPos, new Color(255, 255, 255, 255));
					break;

				//ColorBomb
				case 11:
					sb.Draw(ScreenManager.ColorBomb, _blockPos, new Color(255, 255, 255, 255));
					break;

				//ClusterBomb
				case 12:
					sb.Draw(ScreenManager.ClusterBomb, _blockPos, new Color(255, 255, 255, 255));
					break;

				//Randomizer
				case 13:
					sb.Draw(ScreenManager.Randomizer, _blockPos, new Color(255, 255, 255, 255));
					break;

				//StickyBomb
				case 14:
					sb.Draw(ScreenManager.StickyBomb, _blockPos, new Color(255, 255, 255, 255));
					break;

				default:
					break;
			}
		}

		#endregion
	}
}
