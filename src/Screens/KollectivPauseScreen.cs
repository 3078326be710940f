#region File Description
/*
 * Background info:
 *                  The pause popup. GameplayScreen and TutorialGameplayScreen add it once the paused
 *                  frame is blurred, and draw the blurred field and the pause page beneath it
 *                  themselves: they resume as soon as this screen is gone.
 */
#endregion
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace KollectivXbox360
{
    #region KollectivPauseScreen
    /// <summary>
    /// Pause menu: resume the game, or quit to the main menu. B resumes straight away.
    /// </summary>
    class KollectivPauseScreen : GameScreen
    {
        #region Fields
        ContentManager content;
        Texture2D pauseBackground;

        SpriteFont titleFont;
        SpriteFont optionFont;
        SpriteFont descrFont;

        string[] options = { "Resume Game", "Quit to Main Menu" };
        string[] descr = { "Back to the play field where you left off", "Leave this game and return to the main menu" };

        int currentOption = 0;
        #endregion

        #region Initialization
        public KollectivPauseScreen()
        {
            // a popup, so that the paused game stays drawn beneath it
            IsPopup = true;
        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // Same background and title spot as the options menu.
            pauseBackground = content.Load<Texture2D>("textures/backgrounds/optionsPopup");
            titleFont = content.Load<SpriteFont>("spritefonts/gamemiramonte26");
            optionFont = content.Load<SpriteFont>("spritefonts/stentiga48");
            descrFont = content.Load<SpriteFont>("spritefonts/miramonte18");

        }

        public override void UnloadContent()
        {
            content.Unload();
        }
        #endregion

        #region Input
        /// <summary>
        /// Up and down choose, select carries out the choice, cancel resumes.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Only the pad saved in the settings drives the pause menu.
            PlayerIndex selPlayerIndex = (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex;
            PlayerIndex playerIndex;

            // Up and down in the same frame count as one toggle.
            if (input.IsMenuUp(selPlayerIndex) || input.IsMenuDown(selPlayerIndex))
            {
                ScreenManager.PlayMenuPing();
                // With exactly two entries, 1 - x flips between 0 and 1, so up and down both just
                // toggle. This holds only for two entries.
                currentOption = 1 - currentOption;
            }

            // Select is checked before cancel, so one press does only one of them.
            if (input.IsMenuSelect(selPlayerIndex, out playerIndex))
            {
                ScreenManager.PlayMenuSelect();

                if (currentOption == 0)
                {
                    // the game resumes once this screen is gone
                    ExitScreen();
                }
                else
                {
                    // leave the game for the menu, as the tutorial's exit does
                    LoadingScreen.Load(ScreenManager, false, null, new GameScreen[] { new BackgroundScreen(), new MainMenuScreen() });
                }
            }
            else if (input.IsMenuCancel(selPlayerIndex, out playerIndex))
            {
                ScreenManager.PlayMenuSelect();
                // Cancel always resumes, whatever is highlighted.
                ExitScreen();
            }
        }// end input
        #endregion

        #region Draw
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();

            spriteBatch.Draw(pauseBackground, new Vector2(240, 240), Color.White);
            spriteBatch.DrawString(titleFont, "Paused", new Vector2(252, 252), Color.Black);

            // the two choices, the chosen one large and blue
            Vector2 optionPosition = new Vector2(605, 340);
            for (int i = 0; i < options.Length; i++)
            {
                // Each entry is centred on x 605 from its own unscaled size. The origin is in
                // unscaled units, so the centring holds at both the 0.8 and the 0.55 scale.
                Vector2 optionOrigin = optionFont.MeasureString(options[i]) / 2;

                if (i == currentOption)
                    spriteBatch.DrawString(optionFont, options[i], optionPosition, new Color(70, 135, 180), 0,
                        new Vector2((int)optionOrigin.X, (int)optionOrigin.Y), 0.8f, SpriteEffects.None, 0);
                else
                    spriteBatch.DrawString(optionFont, options[i], optionPosition, new Color(128, 128, 128), 0,
                        new Vector2((int)optionOrigin.X, (int)optionOrigin.Y), 0.55f, SpriteEffects.None, 0);

                // Entries stand 70 pixels apart, at y 340 and 410.
                optionPosition.Y += 70;
            }

            Vector2 descrOrigin = descrFont.MeasureString(descr[currentOption]) / 2;
            spriteBatch.DrawString(descrFont, descr[currentOption], new Vector2(605, 480), new Color(32, 32, 32), 0,
                new Vector2((int)descrOrigin.X, (int)descrOrigin.Y), 1.0f, SpriteEffects.None, 0);

            // Button hints show only while this screen has focus.
            if (IsActive)
            {
                spriteBatch.Draw(ScreenManager.button_a, new Vector2(240, 510), Color.White);
                spriteBatch.DrawString(titleFont, "Select", new Vector2(300, 525), Color.Black);

                spriteBatch.Draw(ScreenManager.button_b, new Vector2(515, 510), Color.White);
                spriteBatch.DrawString(titleFont, "Resume", new Vector2(575, 525), Color.Black);
            }

            spriteBatch.End();
        }// end draw
        #endregion
    }
    #endregion
}
