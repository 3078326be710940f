/*
 * A minimal screen that clears the display to cornflower blue, runs an empty sprite batch, and
 * fades to black while transitioning on or off over half a second.
 */
namespace KollectivXbox360
{
	using System;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;

	/// <summary>
    /// This base screen is a basic screen that simply displays a 
    /// thing. 
    /// </summary>
	class BaseScreen : GameScreen
	{
		ContentManager content;

		public BaseScreen()
		{
			TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
		}

		public override void LoadContent()
		{
			// The manager is created only once, so loading again reuses the same one;
			// UnloadContent relies on LoadContent having run first.
			if (content == null)
			{
				content = new ContentManager(ScreenManager.Game.Services, "Content");
			}
		}

		public override void UnloadContent()
		{
			content.Unload();
		}



		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			// Call the base update details.
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

		public override void HandleInput(InputState input)
		{
			if (input == null)
				throw new ArgumentNullException("input");

			PlayerIndex playerIndex = (PlayerIndex)ControllingPlayer;
			
		}

		public override void Draw(GameTime gameTime)
		{
			// This screen has a blue background.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.CornflowerBlue, 0, 0);
			SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

			spriteBatch.Begin();

			spriteBatch.End();

			// The fade is applied only while TransitionPosition is above zero, darkening the back
			// buffer by the complement of TransitionAlpha.
			if (TransitionPosition > 0)
				ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);

		}
	}
}
