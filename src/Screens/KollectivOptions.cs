#region File Description
/*
 * Background info:
 *                  The options menu opened from the main menu. Each entry opens the options popup
 *                  (OptionsPopUpScreen) that changes it; restoring the defaults closes this menu.
 */
#endregion
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace KollectivXbox360
{
    #region KollectivOptions
    /// <summary>
    /// Options menu: up and down choose an option, A opens its popup, B goes back to the main menu.
    /// </summary>
    class KollectivOptions : GameScreen
    {
        #region Fields
        /// <summary>
        /// Set by the options popup once the defaults are restored: the menu then closes.
        /// </summary>
        public static bool closeThis = false;

        ContentManager content;
        Texture2D optionsBackground;

        SpriteFont titleFont;
        SpriteFont descrFont;

        // the entries, in the order of the choices OptionsPopUpScreen sets up (0 to 4)
        string[] options = { "Restore Defaults", "Slide Sensitivity", "Volume Controls", "Line Locking", "Gamepad Speed" };
        string[] descr =
        {
            "Put every option back to how it started",
            "How quickly rows slide as you drag them",
            "Sound effects, music and vocal volume",
            "Move a row on one axis at a time, or on both",
            "How fast the cursor moves with the gamepad",
        };

        string[] sensitivityNames = { "Lower", "Normal", "Higher" };
        string[] speedNames = { "Slower", "Normal", "Faster" };

        int currentOption = 0;
        #endregion

        #region Initialization
        public KollectivOptions()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);

            // closeThis is static and outlives any one menu, so it is cleared here. A flag left
            // set would close a new menu on its first update.
            closeThis = false;
        }

        public override void LoadContent()
        {
            // The manager is made on the first load only; a later load reuses it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            optionsBackground = content.Load<Texture2D>("textures/backgrounds/optionsPopup");
            titleFont = content.Load<SpriteFont>("spritefonts/gamemiramonte26");
            descrFont = content.Load<SpriteFont>("spritefonts/miramonte18");

        }

        public override void UnloadContent()
        {
            content.Unload();
        }
        #endregion

        #region Update and Input
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // the defaults were restored in the popup: back to the main menu
            if (closeThis)
            {
                // Cleared before exiting so the flag closes this menu only, and only once.
                closeThis = false;
                ExitScreen();
            }
        }

        /// <summary>
        /// Up and down move through the options, select opens the chosen one, cancel goes back.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // The settings hold a player number. Only that pad drives this menu.
            PlayerIndex selPlayerIndex = (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex;
            PlayerIndex playerIndex;

            if (input.IsMenuUp(selPlayerIndex))
            {
                ScreenManager.PlayMenuPing();
                currentOption--;
                // Wraps round: up from the first entry lands on the last, index 4.
                if (currentOption < 0)
                    currentOption = options.Length - 1;
            }

            if (input.IsMenuDown(selPlayerIndex))
            {
                ScreenManager.PlayMenuPing();
                currentOption++;
                // Down from the last entry wraps back to the first.
                if (currentOption >= options.Length)
                    currentOption = 0;
            }

            // Select is checked before cancel, so a frame with both opens the popup and keeps the
            // menu.
            if (input.IsMenuSelect(selPlayerIndex, out playerIndex))
            {
                ScreenManager.PlayMenuSelect();
                // The index goes to the popup as its choice, so the order of the options array
                // must match the popup's numbering.
                ScreenManager.AddScreen(new OptionsPopUpScreen(currentOption), selPlayerIndex);
            }
            else if (input.IsMenuCancel(selPlayerIndex, out playerIndex))
            {
                ScreenManager.PlayMenuSelect();
                ExitScreen();
            }
        }
        #endregion

        #region Draw
        /// <summary>
        /// The entry as shown, with the current setting where it has one.
        /// </summary>
        string EntryText(int i)
        {
            Gamesettings settings = ScreenManager.gameSettings;

            if (i == 1)
                return options[i] + ":  " + sensitivityNames[MathHelper.Clamp(settings.slideSensitivity, 0, 2)];
            if (i == 3)
                return options[i] + ":  " + (settings.lineLocking ? "Enabled" : "Disabled");
            if (i == 4)
                return options[i] + ":  " + speedNames[MathHelper.Clamp(settings.cursorSpeed, 0, 2)];

            // Entries 0 and 2 show no current value.
            return options[i];
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // an options popup lies on top: it draws its own page in the same place
            GameScreen[] screens = ScreenManager.GetScreens();
            // The last screen in the list is taken as the topmost. Any screen there other than
            // this one hides the entries and the description.
            bool popupOnTop = screens[screens.Length - 1] != this;

            spriteBatch.Begin();

            spriteBatch.Draw(optionsBackground, new Vector2(240, 240), Color.White);
            spriteBatch.DrawString(titleFont, "Options", new Vector2(252, 252), Color.Black);

            if (!popupOnTop)
            {
                Vector2 entryPosition = new Vector2(290, 300);
                for (int i = 0; i < options.Length; i++)
                {
                    if (i == currentOption)
                        spriteBatch.DrawString(descrFont, "> " + EntryText(i), entryPosition, new Color(70, 135, 180));
                    else
                        spriteBatch.DrawString(descrFont, "   " + EntryText(i), entryPosition, new Color(32, 32, 32));

                    // Rows step down by the font's line spacing plus 8 pixels.
                    entryPosition.Y += descrFont.LineSpacing + 8;
                }

                // Half the measured size as origin centres the text on (605, 480). The origin is
                // cut to whole pixels below.
                Vector2 descrOrigin = descrFont.MeasureString(descr[currentOption]) / 2;
                spriteBatch.DrawString(descrFont, descr[currentOption], new Vector2(605, 480), new Color(32, 32, 32), 0,
                    new Vector2((int)descrOrigin.X, (int)descrOrigin.Y), 1.0f, SpriteEffects.None, 0);
            }

            // Button hints show only while this screen has focus, so they vanish under the popup.
            if (IsActive)
            {
                spriteBatch.Draw(ScreenManager.button_a, new Vector2(240, 510), Color.White);
                spriteBatch.DrawString(titleFont, "Select", new Vector2(300, 525), Color.Black);

                spriteBatch.Draw(ScreenManager.button_b, new Vector2(515, 510), Color.White);
                spriteBatch.DrawString(titleFont, "Back", new Vector2(575, 525), Color.Black);
            }

            spriteBatch.End();

            // If the screen is transitioning on, fade it in from black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }
        #endregion
    }
    #endregion
}
