#region File Description
/*
 * Background info:
 *                  One entry of a menu screen: its text, and an event raised when it is chosen.
 */
#endregion
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace KollectivXbox360
{
    #region MenuEntry
    /// <summary>
    /// A single entry in a MenuScreen, drawn as a line of text.
    /// </summary>
    class MenuEntry
    {
        string text;

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Raised when the entry is chosen.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;

        /// <summary>
        /// Raises Selected with the choosing player's index. With no handler attached, choosing the
        /// entry does nothing.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        public MenuEntry(string text)
        {
            this.text = text;
        }

        public virtual void Draw(MenuScreen screen, Vector2 position, bool isSelected)
        {
            Color color = isSelected ? Color.Yellow : Color.White;

            SpriteFont font = screen.ScreenManager.mainFont;

            // Alpha follows the screen's TransitionAlpha, so entries fade with the screen. Yellow
            // marks the selected entry.
            screen.ScreenManager.SpriteBatch.DrawString(font, text, position, new Color(color, screen.TransitionAlpha));
        }

        /// <summary>
        /// MenuScreen adds this to the Y position to stack the next entry below this one.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            return screen.ScreenManager.mainFont.LineSpacing;
        }
    }
    #endregion
}
