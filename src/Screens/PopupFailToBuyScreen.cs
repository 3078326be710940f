/*
 * Shows a popup with a purchase-failed image, a B-button icon and the word "Return", and closes it
 * on either the cancel or the select input. Textures and the font load through a ContentManager
 * that this screen creates and that UnloadContent releases. Input is read only from the controller
 * index held in ScreenManager.gameSettings.selPlayerIndex, which StartScreen stores when a player
 * presses Start.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace KollectivXbox360
{
    class PopupFailToBuyScreen : GameScreen
    {
        ContentManager content;
        Texture2D bButton, purchaseFailed;
        SpriteFont pauseFont;

        int curSelection;

        public PopupFailToBuyScreen()
        {
            IsPopup = true;
        }

        public override void LoadContent()
        {
            // The ContentManager is created only on the first LoadContent call, so a later call
            // reuses the same one instead of making a second.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            pauseFont = content.Load<SpriteFont>("spritefonts/gamemiramonte26");
            bButton = content.Load<Texture2D>("textures/controller/button_b");
            purchaseFailed = content.Load<Texture2D>("textures/backgrounds/purchaseFailed");

        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");
            // Only the pad chosen on the start screen is checked, so presses on other pads are
            // ignored; the out playerIndex is never read.
            PlayerIndex selPlayerIndex = (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex;
            PlayerIndex playerIndex;

            if (input.IsMenuCancel(selPlayerIndex, out playerIndex))
            {
                ExitScreen();
            }

            // Select closes the popup just like cancel, so either a confirm press or a back press
            // returns.
            if (input.IsMenuSelect(selPlayerIndex, out playerIndex))
            {
                ExitScreen();
            }

        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            spriteBatch.Draw(purchaseFailed, new Vector2(240, 240), Color.White);
            spriteBatch.Draw(bButton, new Vector2(240, 510), Color.White);
            spriteBatch.DrawString(pauseFont, "Return", new Vector2(305, 525), Color.Black);

            spriteBatch.End();

            // During a transition the back buffer is darkened by 255 minus TransitionAlpha, so the
            // darkening shrinks as TransitionAlpha rises toward 255.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }
    }
}
