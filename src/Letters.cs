/*
 * Moves one letter sprite from a start point toward a destination at a fixed velocity once a start
 * delay has passed, fading it in as it goes. A caller constructs each letter, calls Update with
 * elapsed seconds every frame, and reads position, texture id and alpha to draw it.
 */
namespace KollectivXbox360
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.GamerServices;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.Media;

	public class Letters
	{
		public Vector2 position;
		Vector2 destination;
		Vector2 velocity;
		float startDelay;
		bool active;
		float counter;
		bool ignore;
		bool dead;
		int textureId;
		float alpha;
		
		public Letters(int id, Vector2 pos, Vector2 dest, Vector2 vel, float delay)
		{
			position = pos;
			destination = dest;
			velocity = vel;
			startDelay = delay;
			ignore = false;
			active = false;
			textureId = id;
		}

		public Vector2 GetPosition()
		{
			return position;
		}

		public int GetTextureId()
		{
			return this.textureId;
		}

		public bool IsIgnored()
		{
			return ignore;
		}

		public bool IsActive()
		{
			return active;
		}

		public int GetAlpha()
		{
			return (int)alpha;
		}

		/// <summary>
		/// Elapsed time accumulates in counter until it reaches startDelay. From then on the letter
		/// moves and alpha rises 50 per second, so alpha goes from 0 to 255 in 5.1 seconds.
		/// </summary>
		public void Update(float elapsed)
		{
			if (!ignore)
			{
				if (!active)
				{
					counter += elapsed;
					if (counter >= startDelay)
					{
						active = true;
					}
				}
				if (active)
				{
					position.X += velocity.X * elapsed;
					position.Y += velocity.Y * elapsed;
					alpha += 50f * elapsed;
					alpha = MathHelper.Clamp(alpha, 0, 255);

					// Passing the destination on an axis snaps that axis to it and stops movement
					// for the frame. Because counter stays past the delay, the next Update
					// reactivates the letter at once, so an arrived letter stays pinned while
					// alpha keeps climbing. An axis with zero velocity never snaps.
					if (velocity.X > 0)
					{
						if (position.X > destination.X)
						{
							position.X = destination.X;
							active = false;
						}
					}
					else if (velocity.X < 0)
					{
						if (position.X < destination.X)
						{
							position.X = destination.X;
							active = false;
						}
					}

					if (velocity.Y > 0)
					{
						if (position.Y > destination.Y)
						{
							position.Y = destination.Y;
							active = false;
						}
					}
					else if (velocity.Y < 0)
					{
						if (position.Y < destination.Y)
						{
							position.Y = destination.Y;
							active = false;
						}
					}


				}

			}
		}

		public bool IsDead()
		{
			return dead;
		}

	}
}
