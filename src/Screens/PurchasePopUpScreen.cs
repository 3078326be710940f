#region File Description
/*
 * Background info:
 *                  The purchase popup opened from Buy on the main menu in trial mode: it offers the
 *                  full version and opens the marketplace for the player.
 */
#endregion
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace KollectivXbox360
{
    #region PurchasePopUpScreen
    /// <summary>
    /// Offers the full version: A opens the marketplace, B goes back. Once the marketplace has
    /// closed, still unpaid, it hands on to PopupFailToBuyScreen; paid, the main menu refreshes
    /// to show High Scores.
    /// </summary>
    class PurchasePopUpScreen : GameScreen
    {
        #region Fields
        ContentManager content;
        Texture2D purchaseBackground;

        SpriteFont titleFont;
        SpriteFont descrFont;

        // the player the marketplace is shown for
        PlayerIndex player;

        // the marketplace is open; what it sold is known when the Guide closes
        bool marketplaceShown;

        string[] lines =
        {
            "Are you ready to expand your horizons",
            "with the FULL version of Kollectiv?",
            "- Choose Normal, Timed or Arcade and your difficulty",
            "- Play on past level 4",
            "- Put your best games on the High Scores",
        };
        #endregion

        #region Initialization
        public PurchasePopUpScreen(PlayerIndex player)
        {
            IsPopup = true;
            this.player = player;
        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            purchaseBackground = content.Load<Texture2D>("textures/backgrounds/purchasePopup");
            titleFont = content.Load<SpriteFont>("spritefonts/gamemiramonte26");
            descrFont = content.Load<SpriteFont>("spritefonts/miramonte18");

        }

        public override void UnloadContent()
        {
            content.Unload();
        }
        #endregion

        #region Update
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (marketplaceShown && !Guide.IsVisible)
            {
                marketplaceShown = false;
                ExitScreen();

                if (ScreenManager.IsTrialMode())
                {
                    // not bought: say so
                    ScreenManager.AddScreen(new PopupFailToBuyScreen(), (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex);
                }
                else
                {
                    // bought: the menu shows High Scores instead of Buy
                    MainMenuScreen.RefreshNeeded = true;
                }
            }
        }
        #endregion

        #region Input
        /// <summary>
        /// Select opens the marketplace, cancel goes back to the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            PlayerIndex selPlayerIndex = (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex;
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(selPlayerIndex, out playerIndex))
            {
                ScreenManager.PlayMenuSelect();

                Guide.ShowMarketplace(player);
                marketplaceShown = true;
            }
            else if (input.IsMenuCancel(selPlayerIndex, out playerIndex))
            {
                ScreenManager.PlayMenuSelect();
                ExitScreen();
            }
        }
        #endregion

        #region Draw
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            spriteBatch.Draw(purchaseBackground, new Vector2(240, 240), Color.White);
            spriteBatch.DrawString(titleFont, "Kollectiv Full Version", new Vector2(252, 252), Color.Black);

            Vector2 linePosition = new Vector2(262, 305);
            for (int i = 0; i < lines.Length; i++)
            {
                spriteBatch.DrawString(descrFont, lines[i], linePosition, new Color(32, 32, 32));
                linePosition.Y += descrFont.LineSpacing + 4;

                // a gap between the question and what the full version brings
                if (i == 1)
                    linePosition.Y += 10;
            }

            spriteBatch.Draw(ScreenManager.button_a, new Vector2(240, 510), Color.White);
            spriteBatch.DrawString(titleFont, "Buy Now", new Vector2(300, 525), Color.Black);
            spriteBatch.Draw(ScreenManager.button_b, new Vector2(515, 510), Color.White);
            spriteBatch.DrawString(titleFont, "Back", new Vector2(575, 525), Color.Black);

            spriteBatch.End();
        }
        #endregion
    }
    #endregion
}
