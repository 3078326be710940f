#region File Description
/*
 * Background info:
 *                  A popup that asks the player a yes or no question.
 */
#endregion
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace KollectivXbox360
{
    #region MessageBoxScreen
    /// <summary>
    /// A popup message box: A, Space or Enter accepts, B, Back or Escape cancels.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        /// <summary>
        /// Asks a question in a popup and reports the answer through two events. HandleInput raises
        /// Accepted on a select press or Cancelled on a cancel press, passing on the player index
        /// the input gave, and then exits the screen; each event fires only when it has a handler.
        /// Draw darkens the screens beneath, centres the message in the viewport and wraps the
        /// popup texture around it, with Yes and No button hints drawn under the text. Every colour
        /// carries TransitionAlpha, so the whole box fades with its transitions.
        /// </summary>
        ContentManager content;
        string message;
        Texture2D popupTexture;

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        public MessageBoxScreen(string message)
        {
            this.message = message;

            // As a popup, it leaves the screens beneath it drawn, which the fade in Draw then
            // darkens.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            popupTexture = content.Load<Texture2D>("textures/backgrounds/optionsPopup");
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // The event is raised before ExitScreen, so a handler runs while this box is still on
            // screen; select is checked first, so a frame with both presses only accepts.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.mainFont;

            // darken the screens beneath the popup
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (viewportSize - textSize) / 2;

            const int hPad = 48;
            const int vPad = 48;

            // The box extends 48 pixels beyond the text on every side, plus 40 more below for the
            // button row: text measuring 300 by 30 gives a box 396 wide and 30 + 96 + 40 = 166
            // tall, starting 48 pixels left of and above the text.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - hPad, (int)textPosition.Y - vPad,
                                                          (int)textSize.X + hPad * 2, (int)textSize.Y + vPad * 2 + 40);

            Color color = new Color(Color.White, TransitionAlpha);

            spriteBatch.Begin();

            spriteBatch.Draw(popupTexture, backgroundRectangle, color);
            spriteBatch.DrawString(font, message, textPosition, new Color(Color.Black, TransitionAlpha));

            // The button row starts 16 pixels below the text at its left edge, with each label 40
            // pixels right of its button and the No button 140 pixels right of the Yes button.
            Vector2 buttonPosition = new Vector2(textPosition.X, textPosition.Y + textSize.Y + 16);
            spriteBatch.Draw(ScreenManager.button_a, buttonPosition, color);
            spriteBatch.DrawString(font, "Yes", buttonPosition + new Vector2(40, 0), new Color(Color.Black, TransitionAlpha));
            buttonPosition.X += 140;
            spriteBatch.Draw(ScreenManager.button_b, buttonPosition, color);
            spriteBatch.DrawString(font, "No", buttonPosition + new Vector2(40, 0), new Color(Color.Black, TransitionAlpha));

            spriteBatch.End();
        }
    }
    #endregion
}
