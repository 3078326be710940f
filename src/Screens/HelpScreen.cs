#region File Description
/*
 * Background info:
 *                  The help popup opened from the main menu: a few pages that sum up the rules of
 *                  Kollectiv, and the way into the tutorial level.
 */
#endregion
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace KollectivXbox360
{
    #region HelpScreen
    /// <summary>
    /// Rules overview: left and right turn the pages, A starts the tutorial, B goes back to the menu.
    /// </summary>
    class HelpScreen : GameScreen
    {
        #region Fields
        /// <summary>
        /// The popup's own ContentManager, so its assets are freed when it is removed, without
        /// touching the manager's shared content.
        /// </summary>
        ContentManager content;
        Texture2D helpBackground;

        SpriteFont titleFont;
        SpriteFont descrFont;

        /// <summary>
        /// Index into pages, kept in 0 to pages.Length - 1 by the wrapping in HandleInput.
        /// </summary>
        int currentPage = 0;

        // the width the text may take inside the popup
        const float maxTextWidth = 700f;

        #region Pages
        // each page is its heading followed by its lines, taken from the rules in GameplayScreen
        static readonly string[][] pages = new string[][]
        {
            new string[]
            {
                "How To Play",
                "Coloured blocks fly in from the edges of the play field.",
                "Slide whole rows and columns so that blocks of one",
                "colour touch each other. A group of 3 or more blocks",
                "clears and scores points (Easy: 2, Difficult: 4).",
            },
            new string[]
            {
                "Controls",
                "Left stick: move the cursor over the play field.",
                "Hold A (or X) and push the stick: slide that row or column.",
                "Keyboard: the arrow keys pick a line and slide it.",
                "Line locking (Options) keeps a slide on one axis.",
                "Start: pause the game.",
            },
            new string[]
            {
                "Combos And Time",
                "Clear several groups with one slide for a combo:",
                "Combo, Excellent, Spectacular... Kollectiv!",
                "Every group you clear adds time to the clock.",
                "The numbers on the right show your score, the",
                "time left and, in Normal, the groups still to clear.",
            },
            new string[]
            {
                "The Play Field",
                "A block that lands outside the field makes it grow.",
                "Empty the outer ring of the field and it shrinks again.",
                "An alarm sounds when the field gets dangerously big:",
                "if it grows too large, the game is over.",
            },
            new string[]
            {
                "Bombs",
                "Torpedo: blows up the blocks around it.",
                "Colour Bomb: clears every block of one colour.",
                "Cluster Bomb: grows the field and fills it with blocks.",
                "Randomizer: changes the colours of the blocks.",
                "Sticky Bomb: its row and column will not slide.",
            },
            new string[]
            {
                "Game Modes",
                "Normal: clear the Remaining number of groups before",
                "the time runs out to go on to the next level.",
                "Timed: score as much as you can against the clock.",
                "Arcade: no clock, play until the field overflows.",
            },
        };
        #endregion
        #endregion

        #region Initialization
        /// <summary>
        /// As a popup, the menu below stays drawn. Because the off time is zero, ExitScreen removes
        /// the screen at once instead of fading it.
        /// </summary>
        public HelpScreen()
        {
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);
        }

        public override void LoadContent()
        {
            // Created only once; a second LoadContent reuses the same manager.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            helpBackground = content.Load<Texture2D>("textures/backgrounds/helpPopup");
            titleFont = content.Load<SpriteFont>("spritefonts/gamemiramonte26");
            descrFont = content.Load<SpriteFont>("spritefonts/miramonte18");

        }

        public override void UnloadContent()
        {
            // Runs through RemoveScreen when the popup closes, freeing the help textures and
            // fonts.
            content.Unload();
        }
        #endregion

        #region Input
        /// <summary>
        /// Left and right turn the pages, select starts the tutorial, cancel goes back to the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // A null input throws instead of being ignored.
            if (input == null)
                throw new ArgumentNullException("input");

            // Only the player stored in the settings is listened to; 0 to 3 cast to
            // PlayerIndex.One to Four.
            PlayerIndex selPlayerIndex = (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex;
            PlayerIndex playerIndex;

            // Turning right from the last page wraps to the first: index 5 goes to 6, and 6 >= 6
            // gives 0.
            if (input.IsMenuRight(selPlayerIndex))
            {
                ScreenManager.PlayMenuPing();
                currentPage++;
                if (currentPage >= pages.Length)
                    currentPage = 0;
            }

            // Turning left from the first page wraps to the last: index 0 goes to -1, which gives
            // pages.Length - 1, which is 5.
            if (input.IsMenuLeft(selPlayerIndex))
            {
                ScreenManager.PlayMenuPing();
                currentPage--;
                if (currentPage < 0)
                    currentPage = pages.Length - 1;
            }

            // The return keeps the cancel check from also running on the same frame.
            if (input.IsMenuSelect(selPlayerIndex, out playerIndex))
            {
                // start the tutorial level, as the game start screen does
                ScreenManager.PlayMenuSelect();
                LoadingScreen.Load(ScreenManager, true, selPlayerIndex, new TutorialGameplayScreen());
                return;
            }

            // TransitionOffTime is zero, so ExitScreen removes the popup immediately.
            if (input.IsMenuCancel(selPlayerIndex, out playerIndex))
            {
                ScreenManager.PlayMenuSelect();
                ExitScreen();
            }
        }// end input
        #endregion

        #region Draw
        /// <summary>
        /// Draws a line of text, shrunk if it is wider than the popup allows.
        /// </summary>
        void DrawLine(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color, bool centred)
        {
            // The measured width sets the scale.
            Vector2 size = font.MeasureString(text);
            float scale = Math.Min(1f, maxTextWidth / Math.Max(1f, size.X));
            // The origin is in unscaled text units, so a centred line stays centred on its
            // position at any scale. Halving to whole pixels keeps the text on pixel boundaries.
            Vector2 origin = centred ? new Vector2((int)(size.X / 2), (int)(size.Y / 2)) : Vector2.Zero;

            spriteBatch.DrawString(font, text, position, color, 0f, origin, scale, SpriteEffects.None, 0f);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // Element 0 is the heading; the rest are the page's lines.
            string[] page = pages[currentPage];

            spriteBatch.Begin();

            // The fixed pixel positions assume the 1280x720 back buffer the game asks for.
            spriteBatch.Draw(helpBackground, new Vector2(240, 240), Color.White);
            DrawLine(spriteBatch, titleFont, "Help: " + page[0], new Vector2(252, 252), Color.Black, false);

            // the rules of this page
            Vector2 linePosition = new Vector2(262, 305);
            // Starts at 1 to skip the heading, which is drawn above.
            for (int i = 1; i < page.Length; i++)
            {
                DrawLine(spriteBatch, descrFont, page[i], linePosition, new Color(32, 32, 32), false);
                // Each line steps down by the font's spacing plus 4 pixels.
                linePosition.Y += descrFont.LineSpacing + 4;
            }

            // which page this is and how to turn it
            string pageText = "< Left / Right: page " + (currentPage + 1) + " of " + pages.Length + " >";
            // Centred on x 605 so the page counter sits in the middle of the popup.
            DrawLine(spriteBatch, descrFont, pageText, new Vector2(605, 480), new Color(70, 135, 180), true);

            // The button prompts show only while this screen takes input, so they disappear when
            // another screen or the inactive window takes focus.
            if (IsActive)
            {
                spriteBatch.Draw(ScreenManager.button_a, new Vector2(240, 510), Color.White);
                spriteBatch.DrawString(titleFont, "Start Tutorial", new Vector2(300, 525), Color.Black);

                spriteBatch.Draw(ScreenManager.button_b, new Vector2(515, 510), Color.White);
                spriteBatch.DrawString(titleFont, "Back", new Vector2(575, 525), Color.Black);
            }

            // The batch must end here because FadeBackBufferToBlack begins its own, and
            // SpriteBatch does not allow a second Begin before End.
            spriteBatch.End();

            // If the screen is transitioning on, fade it in from black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }// end draw
        #endregion
    }
    #endregion
}
