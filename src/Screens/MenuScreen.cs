#region File Description
/*
 * Background info:
 *                  Base class for screens that hold a list of entries to move through and choose.
 */
#endregion
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace KollectivXbox360
{
    #region MenuScreen
    /// <summary>
    /// A screen holding a menu of options: up and down move, select chooses, cancel backs out.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        /// <summary>
        /// Subclasses fill MenuEntries, and the menu turns controller input into choices among
        /// them. HandleInput moves selectedEntry up or down with wrap-around, then hands a select
        /// press to OnSelectEntry, which raises the chosen entry's Selected event, or a cancel
        /// press to OnCancel, which exits the screen. Both are virtual, so a subclass can change
        /// what choosing or backing out does. Draw stacks the entries from a fixed start point and
        /// slides them and the title by the square of TransitionPosition while the screen
        /// transitions.
        /// </summary>
        List<MenuEntry> menuEntries = new List<MenuEntry>();
        /// <summary>
        /// Index into menuEntries of the highlighted entry; it starts on the first entry.
        /// </summary>
        int selectedEntry = 0;
        string menuTitle;

        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void HandleInput(InputState input)
        {
            // Moving up from the first entry wraps to the last one, and down from the last wraps
            // to the first.
            if (input.IsMenuUp(ControllingPlayer))
            {
                selectedEntry--;

                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;

                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            PlayerIndex playerIndex;

            // Select is checked before cancel, so a frame holding both presses only selects.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        /// <summary>
        /// Entries are reached by index, so each subclass must add its entries before input
        /// arrives.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntry(playerIndex);
        }

        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        /// <summary>
        /// Lets an entry's Selected event cancel the menu.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            // Forwards to the virtual overload, so a subclass override also runs when an entry's
            // event cancels.
            OnCancel(e.PlayerIndex);
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin();

            // slide the entries into place during transitions
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // Squaring the position eases the slide: at TransitionPosition 0.5 the offset is 0.25,
            // so entries sit 64 pixels left of 100 while transitioning on and 128 pixels right of
            // it otherwise.
            Vector2 position = new Vector2(100, 150);

            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            for (int i = 0; i < menuEntries.Count; i++)
            {
                // An entry is highlighted only while IsActive holds, so no entry is lit while
                // another screen has focus.
                menuEntries[i].Draw(this, position, IsActive && (i == selectedEntry));

                position.Y += menuEntries[i].GetHeight(this);
            }

            Vector2 titlePosition = new Vector2(426, 80);
            // The origin is half the text's measured size, so the title is centred on the point
            // (426, 80), and that point moves up by as much as 100 pixels during a transition.
            Vector2 titleOrigin = ScreenManager.mainFont.MeasureString(menuTitle) / 2;
            titlePosition.Y -= transitionOffset * 100;

            ScreenManager.SpriteBatch.DrawString(ScreenManager.mainFont, menuTitle, titlePosition,
                new Color(Color.Black, TransitionAlpha), 0, titleOrigin, 1.25f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);

            ScreenManager.SpriteBatch.End();
        }
    }
    #endregion
}
