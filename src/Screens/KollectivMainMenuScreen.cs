/*
 * Shows seven menu boxes as a carousel with an animated centre slot that can be rotated left or
 * right. menuBoxes maps each on-screen slot to a texture, and sliding reorders that map rather
 * than the textures. HandleInput picks a direction and starts the exit step, Update animates the
 * centre box's rotation, scale and alpha, and Draw reads those values. Nothing is handled or drawn
 * until the first active Update has set up the storage device.
 */
namespace KollectivXbox360
{
	using System;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.GamerServices;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.Media;

	class KollectivMainMenuScreen : GameScreen
	{

		ContentManager content;

		/// <summary>
		/// Maps each slot to a texture index and starts as the identity; slot 3 is the centre.
		/// </summary>
		int[] menuBoxes = new int[7];

		Texture2D[] menuBoxImages = new Texture2D[7];
		Texture2D selector;

		/// <summary>
		/// In curStep 0 the centre box grows in, in 1 it holds, and in 2 it shrinks out before the
		/// carousel slides. The starting values match the side boxes, so the first centre box grows
		/// in from side size.
		/// </summary>
		int curStep = 0;
		float curRot = 0;
		float curCounter = 0;
		float curScale = 0.50f;
		int curFade = 160;
		int moveDir = 0;

		bool storageDeviceSetup = false;
		
		public KollectivMainMenuScreen()
		{
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.5);
		}

		public override void LoadContent()
		{
			if (content == null)
			{
				content = new ContentManager(ScreenManager.Game.Services, "Content");
			}

			// load the seven boxes
			menuBoxImages[0] = content.Load<Texture2D>("textures/menu/buy");
			menuBoxImages[1] = content.Load<Texture2D>("textures/menu/high");
			menuBoxImages[2] = content.Load<Texture2D>("textures/menu/options");
			menuBoxImages[3] = content.Load<Texture2D>("textures/menu/play");
			menuBoxImages[4] = content.Load<Texture2D>("textures/menu/help");
			menuBoxImages[5] = content.Load<Texture2D>("textures/menu/credits");
			menuBoxImages[6] = content.Load<Texture2D>("textures/menu/exit");

			for (int i = 0; i < 7; i++)
			{
				menuBoxes[i] = i;
			}

            selector = content.Load<Texture2D>("textures/menu/selector");
		}

		public override void UnloadContent()
		{
			content.Unload();
		}


		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                if (!storageDeviceSetup)
                {
                    // Runs once, on the first frame this screen is active; input and drawing stay
                    // disabled until then.
                    ScreenManager.SetUpStorageDevice();
                    storageDeviceSetup = true;
                }
                else
                {
                    float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (curStep == 0)
                    {
                        curCounter += elapsed;
                        // At 60 fps each frame adds about 0.21 rad, 0.008 scale and (int)4.25 = 4
                        // alpha. After the 0.25 s counter the box has turned about half a turn,
                        // grown from 0.50 to about 0.625 and faded from 160 to about 220.
                        curRot += 12.56f * elapsed;
                        curScale += 1.0f * elapsed / 2.0f;
                        curFade += (int)(255 * elapsed);

                        curRot = MathHelper.Clamp(curRot, 0, 6.27f);
                        curScale = MathHelper.Clamp(curScale, 0.50f, 0.75f);

                        curFade = MathHelper.Clamp(curFade, 160, 255);

                        if (curCounter >= 0.25f)
                        {
                            curStep = 1;
                        }
                    }
                    // Step 1 runs in the same frame that step 0 ends, snapping the box upright,
                    // full size and opaque, and clearing the counter for step 2.
                    if (curStep == 1)
                    {
                        curScale = 0.75f;
                        curRot = 0f;
                        curFade = 255;
                        curCounter = 0f;
                    }
                    if (curStep == 2)
                    {
                        curCounter += elapsed;
                        curRot += 12.56f * elapsed;
                        curScale -= 1.0f * elapsed / 2.0f;
                        curFade -= (int)(255 * elapsed);

                        curRot = MathHelper.Clamp(curRot, 0, 6.27f);
                        curScale = MathHelper.Clamp(curScale, 0.50f, 0.75f);

                        curFade = MathHelper.Clamp(curFade, 160, 255);

                        if (curCounter >= 0.25f)
                        {
                            // The box is reset to side-box values before sliding, so the newly
                            // centred box grows in again from step 0.
                            curScale = 0.50f;
                            curRot = 0f;
                            curFade = 160;
                            curCounter = 0f;

                            // A moveDir of 1 (menu right) shifts slots left, which brings the box
                            // right of centre into the centre.
                            if (moveDir == 1)
                            {
                                SlideLeft();
                            }
                            else if (moveDir == -1)
                            {
                                SlideRight();
                            }

                            curStep = 0;
                        }
                    }
                }
            }
		}

		public override void HandleInput(InputState input)
		{
			if (input == null)
				throw new ArgumentNullException("input");

            if (storageDeviceSetup)
            {
                if (input.IsMenuRight((PlayerIndex)KollectivXbox360.ScreenManager.gameSettings.selPlayerIndex))
                {
                    moveDir = 1;
                    curStep = 2;
                }
                // Left is checked after right, so it wins if both are pressed. Pressing again
                // during step 2 does not restart the counter.
                if (input.IsMenuLeft((PlayerIndex)KollectivXbox360.ScreenManager.gameSettings.selPlayerIndex))
                {
                    moveDir = -1;
                    curStep = 2;
                }
            }

		}

		/// <summary>
		/// Rotates the map one slot right, with the last entry wrapping to slot 0: {0,1,2,3,4,5,6}
		/// becomes {6,0,1,2,3,4,5}, which centres texture 2. Copying to temp first keeps entries
		/// from being overwritten mid-shift.
		/// </summary>
		private void SlideRight()
		{
			int[] temp = new int[7];
			for (int i = 0; i < 7; i++)
			{
				temp[i] = menuBoxes[i];
			}
			for (int i = 0; i < 6; i++)
			{
				menuBoxes[i + 1] = temp[i];
			}
			menuBoxes[0] = temp[6];

		}
		/// <summary>
		/// This is the opposite rotation: {0,...,6} becomes {1,2,3,4,5,6,0}, which centres texture
		/// 4.
		/// </summary>
		private void SlideLeft()
		{
			int[] temp = new int[7];
			for (int i = 0; i < 7; i++)
			{
				temp[i] = menuBoxes[i];
			}
			for (int i = 0; i < 6; i++)
			{
				menuBoxes[i] = temp[i + 1];
			}
			menuBoxes[6] = temp[0];

		}

		public override void Draw(GameTime gameTime)
		{
			SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            if (storageDeviceSetup)
            {
                spriteBatch.Begin();
                // Slots sit 80 px apart starting at x 338. Each 160 px source is centred by origin
                // (80,80) and drawn at scale 0.5, so side boxes are 80 px wide and just touch.
                Vector2 BoxOrigin = new Vector2(338, 338);
                for (int i = 0; i < 7; i++)
                {
                    if (i != 3)
                    {
                        spriteBatch.Draw(menuBoxImages[menuBoxes[i]], new Vector2(BoxOrigin.X + (80 * (i)), BoxOrigin.Y), new Rectangle(0, 0, 160, 160), new Color(Color.White, 160), 0.0f, new Vector2(80, 80), 0.50f, SpriteEffects.None, 1);
                    }
                }
                // The centre box is drawn after the others so it overlaps its neighbours. The
                // selector is drawn over it with the same rotation and scale but full alpha.
                spriteBatch.Draw(menuBoxImages[menuBoxes[3]], new Vector2(BoxOrigin.X + (80 * (3)), BoxOrigin.Y), new Rectangle(0, 0, 160, 160), new Color(Color.White, (byte)curFade), curRot, new Vector2(80, 80), curScale, SpriteEffects.None, 1);
                spriteBatch.Draw(selector, new Vector2(BoxOrigin.X + (80 * (3)), BoxOrigin.Y), new Rectangle(0, 0, 160, 160), new Color(Color.White, 255), curRot, new Vector2(80, 80), curScale, SpriteEffects.None, 1);

                spriteBatch.End();
            }

            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);

		}
	}
}
