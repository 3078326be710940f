#region File Description
/*
 * Background info:
 *                  Goes between the menus and the game: it waits for every other screen to
 *                  transition off, then loads the next screens.
 */
#endregion
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace KollectivXbox360
{
    #region LoadingScreen
    /// <summary>
    /// The loading screen exits every screen that is open, then adds the screens to load.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        bool loadingIsSlow;
        bool otherScreensAreGone;

        GameScreen[] screensToLoad;

        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                              GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            // Every screen, the caller included, is told to exit before the loading screen is
            // added. The loading screen itself is therefore not among them.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            screenManager.AddScreen(new LoadingScreen(screenManager, loadingIsSlow, screensToLoad), controllingPlayer);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // once every other screen has gone, load the new ones
            if (otherScreensAreGone)
            {
                // Removed at once rather than transitioned off, and before the new screens are
                // added.
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    // Null entries in the list are skipped.
                    if (screen != null)
                    {
                        // New screens take the controlling player given to Load; the pause menu
                        // passes null.
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                // the load may take long: tell the game not to catch up
                ScreenManager.Game.ResetElapsedTime();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // this screen is alone once the others have drawn their last frame
            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
            {
                // Set in Draw, so the swap runs in the Update after a frame drawn with this screen
                // alone. On a slow load the message is then on screen before the load begins.
                otherScreensAreGone = true;
            }

            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.mainFont;

                const string message = "Loading...";

                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = font.MeasureString(message);
                // Centred: a 1280 by 720 viewport and a 200 by 40 message give (540, 340).
                Vector2 textPosition = (viewportSize - textSize) / 2;

                spriteBatch.Begin();
                spriteBatch.DrawString(font, message, textPosition, new Color(Color.White, TransitionAlpha));
                spriteBatch.End();
            }
        }
    }
    #endregion
}
