using System;
using Microsoft.Xna.Framework;

#region File Description
/*
 * Background info:
 *                  Takes the player index into the event, used for both on/off device selector screen.
 */
#endregion
namespace KollectivXbox360
{
    #region PlayerIndexEventArgs
    /// <summary>
    /// EventArgs class in which the player index is stored.
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        /// <summary>
        /// Set only in the constructor and exposed without a setter, so every handler sees the same
        /// index.
        /// </summary>
        PlayerIndex playerIndex;

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
    #endregion
}
