// The rules outside the gameplay: the high-score list, the options' volume
// levels, and the config file. Each test drives the real screen on the game's ScreenManager
// and the files it keeps in the storage folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using KollectivXbox360;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Kollectiv.Tests
{
    /// <summary>
    /// The game's settings live in the static ScreenManager.gameSettings, so these tests share one
    /// xUnit collection and never run in parallel with the other game tests.
    /// </summary>
    [Collection("Game")]
    public class RuleTestsScreens
    {
        readonly GameHarness game;
        readonly string folder;

        public RuleTestsScreens(GameHarness game)
        {
            this.game = game;
            // xUnit builds a new instance for each test, so every test starts from a restarted
            // game.
            game.Restart();
            folder = Path.Combine(game.StorageFolder, "Kollectiv360");
            // The files must exist in this folder before a screen reads them.
            Directory.CreateDirectory(folder);
        }

        string ScoreFile { get { return Path.Combine(folder, "Kollectiv360ScoreList.txt"); } }
        string ConfigFile { get { return Path.Combine(folder, "Kollectiv360Config.ini"); } }

        /// <summary>
        /// The screens' files are XML-serialized, so the tests read and write them with the same
        /// serializer.
        /// </summary>
        static T Read<T>(string file)
        {
            using (FileStream s = File.OpenRead(file))
                return (T)new XmlSerializer(typeof(T)).Deserialize(s);
        }

        static void Write<T>(string file, T value)
        {
            using (FileStream s = File.Create(file))
                new XmlSerializer(typeof(T)).Serialize(s, value);
        }

        [Fact]
        public void ANewHighScoreIsSortedInTheNinthIsDroppedAndAScoreThatDoesNotBeatOneIsNotAdded()
        {
            // Nine scores, out of order: the screen has to sort them, and 100 is the lowest.
            int[] scores = { 500, 900, 100, 700, 300, 800, 200, 600, 400 };
            Write(ScoreFile, scores.Select((s, i) => new highscore("P" + i, s, 0)).ToList());

            // 150 beats only the 100: after A (continue) and B (done, name "Guest") it takes ninth place
            Rig.Alone(game, new HighScoresScreen(false, 150, 1, true));
            game.Run(0);
            game.Press(PlayerIndex.One, Buttons.A);
            game.Press(PlayerIndex.One, Buttons.B);
            List<highscore> list = Read<List<highscore>>(ScoreFile);
            // The 100 is dropped and the list stays at nine entries.
            Assert.Equal(new[] { 900, 800, 700, 600, 500, 400, 300, 200, 150 }, list.Select(h => h.score));
            Assert.Equal("Guest", list[8].name);
            Assert.Equal(1, list[8].mode);

            // 150 again ties the ninth: A shows the list, and B leaves it unchanged
            string before = File.ReadAllText(ScoreFile);
            // A score equal to the ninth does not beat it, so it is not entered.
            HighScoresScreen again = Rig.Alone(game, new HighScoresScreen(false, 150, 0, true));
            game.Run(0);
            game.Press(PlayerIndex.One, Buttons.A);
            // A leaves this screen on top and asks for no name.
            Assert.Same(again, game.TopScreen);
            game.Press(PlayerIndex.One, Buttons.B);
            Assert.Null(game.Top<HighScoresScreen>());
            Assert.Equal(before, File.ReadAllText(ScoreFile));

            // a list that cannot be read is let go of, so it can be written again
            File.WriteAllText(ScoreFile, "<ArrayOfHighscore");
            Rig.Alone(game, new HighScoresScreen());
            game.Run(0);
            // This throws if the screen kept the file open after the failed read.
            using (File.Open(ScoreFile, FileMode.Truncate)) { }
        }

        static float Volume(int selection)
        {
            Gamesettings s = ScreenManager.gameSettings;
            // 7 is effects, 8 is music, and any other selection is voice.
            return selection == 7 ? s.fxVolume : selection == 8 ? s.musicVolume : s.voiceVolume;
        }

        static void SetVolume(int selection, float value)
        {
            Gamesettings s = ScreenManager.gameSettings;
            if (selection == 7) s.fxVolume = value;
            else if (selection == 8) s.musicVolume = value;
            else s.voiceVolume = value;
        }

        [Fact]
        public void EachVolumeOptionShowsTheLevelItHoldsAndSetsItsOwnValue()
        {
            // Off, Low, Medium, High: the popup opens on the level the setting holds; Right then A takes the next one
            float[] effects = { 0f, 0.30f, 0.65f, 1.00f }, music = { 0f, 0.15f, 0.35f, 0.65f };
            foreach (int selection in new[] { 7, 8, 9 })
            {
                // Voice uses the same levels as effects.
                float[] levels = selection == 8 ? music : effects;
                for (int i = 0; i < 4; i++)
                {
                    SetVolume(selection, levels[i]);
                    Rig.Alone(game, new OptionsPopUpScreen(selection));
                    game.Press(PlayerIndex.One, Buttons.DPadRight);
                    game.Press(PlayerIndex.One, Buttons.A);
                    Assert.Null(game.Top<OptionsPopUpScreen>());
                    // High wraps to Off: when i is 3, the expected value is levels[0], which is 0.
                    Assert.Equal(levels[(i + 1) % 4], Volume(selection));
                }
            }
        }

        [Fact]
        public void ListeningPlaysALevelForASecondAndCancelRestoresTheVolumeTheOptionOpenedWith()
        {
            // FX at High; Y on Medium plays 0.65 for a second, then 1.0 is back
            Rig.Alone(game, new OptionsPopUpScreen(7));
            // From High, Left moves to Medium.
            game.Press(PlayerIndex.One, Buttons.DPadLeft);
            game.Press(PlayerIndex.One, Buttons.Y);
            // 0.9 and then 0.2 more seconds fall on either side of the one-second preview.
            game.Run(0.9);
            Assert.Equal(0.65f, ScreenManager.gameSettings.fxVolume);
            game.Run(0.2);
            Assert.Equal(1.0f, ScreenManager.gameSettings.fxVolume);

            // Y on Medium and then on Low within the second: after it, 1.0 is back, not Medium
            game.Press(PlayerIndex.One, Buttons.Y);
            game.Press(PlayerIndex.One, Buttons.DPadLeft);
            game.Press(PlayerIndex.One, Buttons.Y);
            // The restored value is the one the popup opened with, not the first level previewed.
            game.Run(1.1);
            Assert.Equal(1.0f, ScreenManager.gameSettings.fxVolume);

            // B while a level plays: the volume the popup opened with
            game.Press(PlayerIndex.One, Buttons.Y);
            game.Press(PlayerIndex.One, Buttons.B);
            Assert.Null(game.Top<OptionsPopUpScreen>());
            Assert.Equal(1.0f, ScreenManager.gameSettings.fxVolume);

            // music at Medium; Y on Low sets 0.15 at once, and B (Cancel) goes back to 0.35
            Rig.Alone(game, new OptionsPopUpScreen(8));
            game.Press(PlayerIndex.One, Buttons.DPadLeft);
            game.Press(PlayerIndex.One, Buttons.Y);
            Assert.Equal(0.15f, ScreenManager.gameSettings.musicVolume);
            game.Press(PlayerIndex.One, Buttons.B);
            Assert.Null(game.Top<OptionsPopUpScreen>());
            Assert.Equal(0.35f, ScreenManager.gameSettings.musicVolume);
        }

        [Fact]
        public void AMissingConfigFileIsWrittenWithDefaultsAndAStoredTutorialFlagIsReadBack()
        {
            // no file: one with the defaults is written, and the tutorial is offered first (step 10)
            File.Delete(ConfigFile);
            // The static trial flag may have been left on by an earlier run.
            Guide.IsTrialMode = false;
            GameStartScreen start = Rig.Alone(game, new GameStartScreen());
            // The defaults file is written while the screen is set up, before any update.
            Gamesettings written = Read<Gamesettings>(ConfigFile);
            Assert.False(written.playedTutorialMode);
            Assert.Equal(new Gamesettings().musicVolume, written.musicVolume);
            Assert.Equal(1, written.gameDifficulty);
            Assert.Equal(10, GameHarness.Get<int>(start, "currentStep"));

            // a file that says the tutorial was played: the flag is read back and the game mode comes first (step 0)
            Write(ConfigFile, new Gamesettings { playedTutorialMode = true });
            // With the in-memory settings reset, the true flag can only come from the file.
            ScreenManager.gameSettings = new Gamesettings();
            start = Rig.Alone(game, new GameStartScreen());
            Assert.True(ScreenManager.gameSettings.playedTutorialMode);
            Assert.Equal(0, GameHarness.Get<int>(start, "currentStep"));

            // a file that cannot be read: "do not show again" still saves the flag over it
            File.WriteAllText(ConfigFile, "<Gamesettings");
            ScreenManager.gameSettings = new Gamesettings();
            Rig.Alone(game, new GameStartScreen());
            // Y is "do not show again".
            game.Press(PlayerIndex.One, Buttons.Y);
            Assert.True(Read<Gamesettings>(ConfigFile).playedTutorialMode);

            // in the trial the tutorial is offered all the same
            Guide.IsTrialMode = true;
            start = Rig.Alone(game, new GameStartScreen());
            Assert.Equal(10, GameHarness.Get<int>(start, "currentStep"));
        }
    }
}
