/*
 * Shows the game's settings as a menu and lets the player cycle through them, reading and writing
 * ScreenManager.gameSettings directly. The constructor turns the stored settings into local index
 * fields, builds one entry per setting whose text comes from those indices, and wires each entry's
 * Selected event to a handler. Each handler moves its index one step round its cycle, writes the
 * matching value back to gameSettings, and rebuilds every entry's text. Defaults writes fixed
 * values and then reads them back through the same mapping used at construction, so the indices
 * and stored settings stay in step. Back is wired to OnCancel.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO.IsolatedStorage;

namespace KollectivXbox360
{
    internal class OptionsMenuScreen : MenuScreen
    {
        /// <summary>
        /// Turns stored settings into menu indices. Volumes are matched against narrow bands around
        /// the values the handlers write, e.g. an fxVolume of 0.65 falls in (0.6, 0.7) and gives
        /// index 1, "Med". A volume outside every band leaves its index unchanged. On the first
        /// call that means the field initializer (2 for sound and vocal, 1 for music); on later
        /// calls it means the previous index.
        /// </summary>
        private void GrabCurrentSettings()
        {
            int gameMode =  ScreenManager.gameSettings.gameMode;
            // Any stored value other than 0 or 1 is shown as Arcade.
            if (gameMode == 0)
                currentGameMode = GameMode.Normal;
            else if (gameMode == 1)
                currentGameMode = GameMode.Timed;
            else
                currentGameMode = GameMode.Arcade;

            float sVolume = ScreenManager.gameSettings.fxVolume;
            // These bands bracket the values SoundMenuEntrySelected writes (0.3, 0.65, 1.0 and
            // 0.0), so a value that drifts slightly still maps back to its index.
            if (sVolume > 0.25f && sVolume < 0.35) // low
                currentSoundVolume = 0;
            else if (sVolume > 0.6f && sVolume < 0.7) // med
                currentSoundVolume = 1;
            else if (sVolume > 0.95f && sVolume < 1.05) // high
                currentSoundVolume = 2;
            else if (sVolume < 0.15) // off
                currentSoundVolume = 3;

            float vVolume = ScreenManager.gameSettings.voiceVolume;
            if (vVolume > 0.25f && vVolume < 0.35) // low
                currentVocalVolume = 0;
            else if (vVolume > 0.6f && vVolume < 0.7) // med
                currentVocalVolume = 1;
            else if (vVolume > 0.95f && vVolume < 1.05) // high
                currentVocalVolume = 2;
            else if (vVolume < 0.15) // off
                currentVocalVolume = 3;

            float mVolume = ScreenManager.gameSettings.musicVolume;
            // Music uses its own bands because MusicMenuEntrySelected writes lower levels (0.15,
            // 0.35, 0.65 and 0.0), and its "off" threshold is 0.075 rather than 0.15.
            if (mVolume > 0.1f && mVolume < 0.2f)
                currentMusicVolume = 0;
            else if (mVolume > 0.3f && mVolume < 0.4f)
                currentMusicVolume = 1;
            else if (mVolume > 0.6f && mVolume < 0.7f)
                currentMusicVolume = 2;
            else if (mVolume < 0.075)
                currentMusicVolume = 3;

            int gameDifficulty =  ScreenManager.gameSettings.gameDifficulty;
            // Any difficulty other than 0 or 1 becomes index 2, "Hard".
            if (gameDifficulty == 0)
                currentDifficulty = 0;
            else if (gameDifficulty == 1)
                currentDifficulty = 1;
            else
                currentDifficulty = 2;

            bool lineLocking = ScreenManager.gameSettings.lineLocking;
            // Index 0 means enabled, which matches the order of the lineLocking labels.
            if (lineLocking)
                currentLineLocking = 0;
            else
                currentLineLocking = 1;
        }

        MenuEntry gameModeMenuEntry;
        MenuEntry soundVolumeMenuEntry;
        MenuEntry vocalVolumeMenuEntry;
        MenuEntry musicVolumeMenuEntry;
        MenuEntry difficultyMenuEntry;
        MenuEntry lineLockingMenuEntry;

        /// <summary>
        /// The declaration order defines the cycle Normal, Timed, Arcade, then back to Normal,
        /// because the handler increments the enum and wraps it past Arcade. The enum name is
        /// printed as the entry text as it stands.
        /// </summary>
        public enum GameMode { Normal, Timed, Arcade };

        GameMode currentGameMode;
        /// <summary>
        /// The order of each label array must match the index cases in the handlers and the bands
        /// in GrabCurrentSettings. For example, index 3 is "Off" and writes 0.0.
        /// </summary>
        string[] soundVolume = { "Low", "Med", "High", "Off" };
        int currentSoundVolume = 2;
        string[] vocalVolume = { "Low", "Med", "High", "Off" };
        int currentVocalVolume = 2;
        string[] musicVolume = { "Low", "Med", "High", "Off" };
        int currentMusicVolume = 1;
        string[] difficulty = { "Easy", "Normal", "Hard" };
        int currentDifficulty = 1;
        string[] lineLocking = { "Enabled", "Disabled" };
        int currentLineLocking = 0;

        public OptionsMenuScreen()
            : base("Options")
        {
            // This must run before SetMenuEntryText, which indexes the label arrays with these
            // indices.
            GrabCurrentSettings();

            // Create our menu entries.
            gameModeMenuEntry = new MenuEntry(string.Empty);
            difficultyMenuEntry = new MenuEntry(string.Empty);
            soundVolumeMenuEntry = new MenuEntry(string.Empty);
            vocalVolumeMenuEntry = new MenuEntry(string.Empty);
            musicVolumeMenuEntry = new MenuEntry(string.Empty);
            lineLockingMenuEntry = new MenuEntry(string.Empty);

            // The entries must already exist here, because this call assigns their Text.
            SetMenuEntryText();

            MenuEntry backMenuEntry = new MenuEntry("Back");
            MenuEntry defaultsMenuEntry = new MenuEntry("Defaults");

            // Hook up menu event handlers.
            gameModeMenuEntry.Selected += GameModeMenuEntrySelected;
            difficultyMenuEntry.Selected += DifficultyMenuEntrySelected;
            soundVolumeMenuEntry.Selected += SoundMenuEntrySelected;
            vocalVolumeMenuEntry.Selected +=VocalMenuEntrySelected;
            musicVolumeMenuEntry.Selected += MusicMenuEntrySelected;
            lineLockingMenuEntry.Selected += LineLockingMenuEntrySelected;
            defaultsMenuEntry.Selected += DefaultsMenuEntrySelected;
            // OnCancel has the same handler signature, so Back simply closes the screen through
            // the normal cancel path.
            backMenuEntry.Selected += OnCancel;
            
            // Add entries to the menu.
            MenuEntries.Add(gameModeMenuEntry);
            // The order of these calls sets the on-screen order, which differs from the order the
            // entries were created in. Line Locking is shown third.
            MenuEntries.Add(difficultyMenuEntry);
            MenuEntries.Add(lineLockingMenuEntry);
            MenuEntries.Add(soundVolumeMenuEntry);
            MenuEntries.Add(vocalVolumeMenuEntry);
            MenuEntries.Add(musicVolumeMenuEntry);
            MenuEntries.Add(defaultsMenuEntry);
            MenuEntries.Add(backMenuEntry);
        }

        void SetMenuEntryText()
        {
            // The enum value is turned into its name, e.g. "Game Type:  Timed".
            gameModeMenuEntry.Text = "Game Type:  " + currentGameMode;
            difficultyMenuEntry.Text = "Difficulty:  " + difficulty[currentDifficulty];
            vocalVolumeMenuEntry.Text = "Vocal Volume:  " + vocalVolume[currentVocalVolume];
            musicVolumeMenuEntry.Text = "Music Volume:  " + musicVolume[currentMusicVolume];
            soundVolumeMenuEntry.Text = "Sound Volume:  " + soundVolume[currentSoundVolume];
            lineLockingMenuEntry.Text = "Line Locking:  " + lineLocking[currentLineLocking];
        }

        void GameModeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Incrementing Arcade gives a value past the end of the enum; the next check catches
            // it and resets it to Normal (0).
            currentGameMode++;

            if (currentGameMode > GameMode.Arcade)
                currentGameMode = 0;

            // Maps the enum to the stored integer (Normal 0, Timed 1, Arcade 2), which is the same
            // mapping GrabCurrentSettings reads back.
            switch ( currentGameMode )
            {
                case GameMode.Normal:
                    ScreenManager.gameSettings.gameMode = 0;
                    break;
                case GameMode.Arcade:
                    ScreenManager.gameSettings.gameMode = 2;
                    break;
                case GameMode.Timed:
                    ScreenManager.gameSettings.gameMode = 1;
                    break;
            }

            SetMenuEntryText();
        }

        void SoundMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The modulo wraps index 3 back to 0, so Off goes to Low. From High (2) the next press
            // gives Off (3) and writes 0.0.
            currentSoundVolume = (currentSoundVolume + 1) %
                                          soundVolume.Length;

            switch (currentSoundVolume)
            {
                case 0:
                    ScreenManager.gameSettings.fxVolume = 0.3f;
                    break;
                case 1:
                    ScreenManager.gameSettings.fxVolume = 0.65f;
                    break;
                case 2:
                    ScreenManager.gameSettings.fxVolume = 1.0f;
                    break;
                case 3:
                    ScreenManager.gameSettings.fxVolume = 0.0f;
                    break;
            }

            SetMenuEntryText();
        }

        void MusicMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The same cycle as the sound entry, but it writes the music levels that
            // GrabCurrentSettings' music bands expect.
            currentMusicVolume = (currentMusicVolume + 1) %
                                          musicVolume.Length;

            switch (currentMusicVolume)
            {
                case 0:
                    ScreenManager.gameSettings.musicVolume = 0.15f;
                    break; 
                case 1:
                    ScreenManager.gameSettings.musicVolume = 0.35f;
                    break;
                case 2:
                    ScreenManager.gameSettings.musicVolume = 0.65f;
                    break;
                case 3:
                    ScreenManager.gameSettings.musicVolume = 0.0f; 
                    break;
            }

            SetMenuEntryText();
        }

        void VocalMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Vocal volume uses the same four levels and bands as sound volume.
            currentVocalVolume = (currentVocalVolume + 1) %
                                          vocalVolume.Length;

            switch (currentVocalVolume)
            {
                case 0:
                    ScreenManager.gameSettings.voiceVolume = 0.3f;
                    break;
                case 1:
                    ScreenManager.gameSettings.voiceVolume = 0.65f;
                    break;
                case 2:
                    ScreenManager.gameSettings.voiceVolume = 1.0f;
                    break;
                case 3:
                    ScreenManager.gameSettings.voiceVolume = 0.0f;
                    break;
            }

            SetMenuEntryText();
        }

        void LineLockingMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            currentLineLocking = (currentLineLocking + 1) %
                                          lineLocking.Length;

            // This flips the stored flag instead of deriving it from the index. The two stay in
            // step because both change on every press and index 0 means enabled.
            ScreenManager.gameSettings.lineLocking = !ScreenManager.gameSettings.lineLocking;

            SetMenuEntryText();
        }

        void DifficultyMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            currentDifficulty = (currentDifficulty + 1) %
                                         difficulty.Length;

            // The difficulty index is stored as the setting value unchanged: 0 Easy, 1 Normal, 2
            // Hard.
            ScreenManager.gameSettings.gameDifficulty = currentDifficulty;

            SetMenuEntryText();
        }

        void DefaultsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Each default lands inside a band in GrabCurrentSettings: music 0.35 gives Med, fx
            // and voice 1.0 give High, mode 0 gives Normal and difficulty 1 gives Normal.
            ScreenManager.gameSettings.musicVolume = 0.35f;
            ScreenManager.gameSettings.fxVolume = 1.0f;
            ScreenManager.gameSettings.voiceVolume = 1.0f;
            ScreenManager.gameSettings.lineLocking = true;
            ScreenManager.gameSettings.gameMode = 0;
            ScreenManager.gameSettings.gameDifficulty = 1;

            // Reading the settings back updates the indices to the new values before the text is
            // rebuilt. Without this, the next press would cycle from stale indices.
            GrabCurrentSettings();
            SetMenuEntryText();
        }
    }
}
