#region File Description
/*
 * Background info:
 *                  The game itself: a 1280x720 back buffer, the screen manager, and the first
 *                  two screens, the animated background and the press start screen.
 */
#endregion
using Microsoft.Xna.Framework;

namespace KollectivXbox360
{
    #region KollectivGame
    /// <summary>
    /// The main game type: everything else happens in the screens.
    /// </summary>
    public class KollectivGame : Game
    {
        GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        /// <summary>
        /// The screen manager must be in Components to be updated and drawn. Screens are stacked in
        /// the order added, so the start screen sits on the background. A null player lets any
        /// controller drive them.
        /// </summary>
        public KollectivGame()
        {
            Content.RootDirectory = "Content";

            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            screenManager = new ScreenManager(this);
            Components.Add(screenManager);

            screenManager.AddScreen(new BackgroundScreen(), null);
            screenManager.AddScreen(new StartScreen(), null);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Clearing before base.Draw, which draws the components, leaves the screens drawn over
            // black.
            graphics.GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }
    }
    #endregion
}
