#region File Description
/*
 * Background info:
 *                  The player's settings, held by the screen manager and written with XmlSerializer
 *                  to Kollectiv360Config.ini on the storage device.
 */
#endregion
namespace KollectivXbox360
{
    #region Gamesettings
    /// <summary>
    /// Game settings; the defaults are the ones the options screen restores.
    /// </summary>
    public class Gamesettings
    {
        /// <summary>
        /// The start screen casts this to PlayerIndex and reads input only for that player, so it
        /// must stay 0 to 3.
        /// </summary>
        public int selPlayerIndex = 0;
        public int gameMode = 0;            // 0 = normal; 1 = timed; 2 = arcade
        public int gameDifficulty = 1;      // 0 = easy; 1 = normal; 2 = difficult
        public int slideSensitivity = 1;
        public int cursorSpeed = 1;         // 0 = slower; 1 = normal; 2 = faster
        public int blockVisualEffects = 0;
        public int controlType = 0;         // 0 = keyboard arrows beside the gamepad
        public float fxVolume = 1.0f;
        public float musicVolume = 0.35f;
        public float voiceVolume = 1.0f;
        public bool lineLocking = true;
        /// <summary>
        /// The start screen's config load copies back only this field; every other setting keeps
        /// the value it already holds.
        /// </summary>
        public bool playedTutorialMode = false;
        public bool trialMode = true;
    }
    #endregion
}
