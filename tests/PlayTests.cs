// Playing: starting a game, matching, pausing, the tutorial
// and the high scores after a full-version game. The play field reads the pad and keyboard
// itself (GamePad.GetState, Keyboard.GetState), so a slide or the stick is the screen's own
// method or field, reached through GameHarness.Call and Set.
using System.IO;
using System.Xml.Serialization;
using KollectivXbox360;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using State = KollectivXbox360.GameplayScreen.GameState;

namespace Kollectiv.Tests
{
    /// <summary>
    /// Shares the single GameHarness of the "Game" collection with the other test classes; xUnit
    /// runs them one at a time.
    /// </summary>
    [Collection("Game")]
    public class PlayTests
    {
        readonly GameHarness game;

        /// <summary>
        /// Called once for each test, so every test starts after Restart.
        /// </summary>
        public PlayTests(GameHarness game)
        {
            this.game = game;
            game.Restart();
        }

        /// <summary>
        /// This is the folder, under the harness's storage folder, where the tests find the saved
        /// config and the score list.
        /// </summary>
        string Saved(string file)
        {
            return Path.Combine(game.StorageFolder, "Kollectiv360", file);
        }

        [Fact]
        public void PlayInTrialOffersTheTutorialAndDoNotShowAgainIsSavedThenTheGameLoads()
        {
            // The main menu opens with Play selected, so A chooses it without turning the
            // carousel.
            game.OpenMainMenu();
            game.Press(PlayerIndex.One, Buttons.A);                               // Play
            GameStartScreen start = Assert.IsType<GameStartScreen>(game.TopScreen);
            Assert.Equal("Tutorial", GameHarness.Get<string>(start, "headingTitle"));

            // Y is "do not show again". The config file is read straight after, with
            // XmlSerializer, to check that the flag was saved.
            game.Press(PlayerIndex.One, Buttons.Y);
            using (FileStream file = File.OpenRead(Saved("Kollectiv360Config.ini")))
                Assert.True(((Gamesettings)new XmlSerializer(typeof(Gamesettings)).Deserialize(file)).playedTutorialMode);
            game.RunUntil(() => game.TopScreen is LoadingScreen);
            // The first wait reaches the LoadingScreen; the second waits for the loaded
            // GameplayScreen to reach the static StateReady.
            game.RunUntil(() => game.Top<GameplayScreen>() != null && GameplayScreen.currentState == State.StateReady);

            // A new start screen reads it back: in the full version it goes straight to the game mode.
            ScreenManager.gameSettings = new Gamesettings();
            Guide.IsTrialMode = false;
            // The new start screen is added directly to the screen manager, after the settings
            // object was replaced and the full version set.
            game.Screens.AddScreen(new GameStartScreen(), PlayerIndex.One);
            game.Run(0);
            Assert.Equal("Game Mode", GameHarness.Get<string>(game.TopScreen, "headingTitle"));
        }

        [Fact]
        public void AGameCountsInAndASlideThatLinesUpThreeClearsThemForPoints()
        {
            GameplayScreen play = game.Play();
            // The array is the game's own, so writing to grid changes the live field. It is
            // indexed [x, y].
            int[,] grid = GameHarness.Get<int[,]>(play, "blockArray");
            int[,] field = { { 1, 2, 1, 1 }, { 3, 4, 3, 4 }, { 1, 2, 1, 2 }, { 3, 4, 3, 4 } };
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 4; x++)
                    grid[7 + x, 7 + y] = field[y, x];          // the 4x4 field of level 1, no match in it
            int groupsLeft = GameHarness.Get<int>(play, "_blocks");

            // Worked row: 1 2 1 1 rotated left becomes 2 1 1 1, which leaves three 1s side by
            // side.
            GameHarness.Call(play, "moveBlocksLeft", 7, 10, 7);  // the top row: 2 1 1 1
            game.Run(0);

            Assert.Equal(new[] { 2, 100, 100, 100 }, new[] { grid[7, 7], grid[8, 7], grid[9, 7], grid[10, 7] });
            // 15 = 3 blocks × 5 points at level 1.
            Assert.Equal(15, GameHarness.Get<int>(play, "_score"));
            // The one match takes one off _blocks.
            Assert.Equal(groupsLeft - 1, GameHarness.Get<int>(play, "_blocks"));
        }

        [Fact]
        public void StartPausesOnTheBlurredFieldResumePlaysOnAndQuitGoesToTheMainMenu()
        {
            GameplayScreen play = game.Play();
            GameHarness.Set(play, "_level", 12);
            game.Run(0);
            // The background index is the level minus one: level 12 gives index 11.
            Assert.Equal(11, GameHarness.Get<int>(play, "currentBg"));          // level 12 plays on the twelfth background
            game.Press(PlayerIndex.One, Buttons.Start);
            Assert.Equal(State.StatePausing, GameplayScreen.currentState);
            Assert.True(GameHarness.Get<bool>(play, "AlreadyBlurred"));
            Assert.Equal(11, GameHarness.Get<int>(play, "currentBg"));          // and pauses on it
            Assert.IsType<KollectivPauseScreen>(game.TopScreen);

            game.Press(PlayerIndex.One, Buttons.A);                               // Resume Game
            Assert.Equal(State.StatePlaying, GameplayScreen.currentState);
            Assert.Same(play, game.TopScreen);

            // Start pauses again, and one press down moves to the second item, Quit to Main Menu.
            game.Press(PlayerIndex.One, Buttons.Start);
            game.Press(PlayerIndex.One, Buttons.DPadDown);
            game.Press(PlayerIndex.One, Buttons.A);                               // Quit to Main Menu
            game.RunUntil(() => game.TopScreen is MainMenuScreen);
            Assert.Null(game.Top<GameplayScreen>());
            // The test still holds play, so it can check that leaving the game disposed both
            // render targets.
            Assert.True(GameHarness.Get<RenderTarget2D>(play, "rTarg").IsDisposed);
            Assert.True(GameHarness.Get<RenderTarget2D>(play, "bloomTarg").IsDisposed);
        }

        [Fact]
        public void TheTutorialShowsItsFirstTaskAndDoingItBringsTheNext()
        {
            TutorialGameplayScreen tutorial = new TutorialGameplayScreen();
            LoadingScreen.Load(game.Screens, true, PlayerIndex.One, tutorial);
            game.RunUntil(() => game.TopScreen is TutorialPopupScreen);
            GameScreen task = game.TopScreen;
            Assert.Equal(0, GameHarness.Get<int>(task, "id"));                    // Cursor Movement
            // The test waits until the pop-up's pass reaches 1 before pressing A.
            game.RunUntil(() => GameHarness.Get<int>(task, "pass") == 1);         // faded in
            game.Press(PlayerIndex.One, Buttons.A);
            game.RunUntil(() => game.TopScreen == tutorial);

            // The field is written directly in place of stick input; the next update brings task
            // 1.
            GameHarness.Set(tutorial, "totalCursorMovement", 251f);               // the stick moved the cursor about
            game.RunUntil(() => game.TopScreen is TutorialPopupScreen);
            Assert.Equal(1, GameHarness.Get<int>(game.TopScreen, "id"));          // Slide Blocks
        }

        [Fact]
        public void AQualifyingFullVersionScoreTakesTheNameGuestAndTheSavedListIsReadBack()
        {
            // Full version is set before play, so the end of the game leads to the high scores and
            // not the trial-over page.
            Guide.IsTrialMode = false;
            GameplayScreen play = game.Play();
            GameHarness.Set(play, "_score", 1234);
            // Setting _timer to 0.0 ends the game on the next updates, with _score at 1234.
            GameHarness.Set(play, "_timer", 0.0);                                 // time is up
            game.RunUntil(() => game.TopScreen is HighScoresScreen);
            HighScoresScreen entry = (HighScoresScreen)game.TopScreen;
            game.Run(0);
            game.Press(PlayerIndex.One, Buttons.A);                               // Congratulations!
            Assert.Equal("Guest", GameHarness.Get<string>(entry, "newNameEntry"));
            // B finishes the name entry, which stays "Guest".
            game.Press(PlayerIndex.One, Buttons.B);                               // Done

            // A fresh HighScoresScreen reads the list that was just saved: 9 entries, with the new
            // score first in mode 0.
            HighScoresScreen list = new HighScoresScreen();
            game.Screens.AddScreen(list, PlayerIndex.One);
            game.Run(0);
            Assert.True(File.Exists(Saved("Kollectiv360ScoreList.txt")));
            Assert.Equal(9, list.scoreList.Count);
            Assert.Equal(("Guest", 1234, 0), (list.scoreList[0].name, list.scoreList[0].score, list.scoreList[0].mode));
        }
    }
}
