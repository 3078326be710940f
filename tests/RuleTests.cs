// The rules of the gameplay: matching and clearing with the score, the
// randomizer, the level and the play field size, and the trial limit. Each test drives the real
// GameplayScreen on the game's ScreenManager; the grid and counters it keeps private are reached
// by reflection.
using System;
using System.Linq;
using KollectivXbox360;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using State = KollectivXbox360.GameplayScreen.GameState;

namespace Kollectiv.Tests
{
    static class Rig
    {
        /// <summary>
        /// Clears the screen stack and puts the given screen alone on it, the storage device chosen.
        /// </summary>
        internal static T Alone<T>(GameHarness game, T screen) where T : GameScreen
        {
            game.ClearScreens();
            // The storage device is set up only when it is not yet, since the harness is shared
            // across tests.
            if (!game.Screens.StorageDeviceSetup)
                game.Screens.SetUpStorageDevice();
            game.Screens.AddScreen(screen, PlayerIndex.One);
            return screen;
        }
    }

    [Collection("Game")]
    public class RuleTests
    {
        /// <summary>
        /// A cleared or unfilled cell inside the field holds 100. A cell outside the field holds 0,
        /// which is why cells at 0 mark where the field ends.
        /// </summary>
        const int Empty = 100;
        readonly GameHarness game;

        public RuleTests(GameHarness game)
        {
            this.game = game;
            game.Restart();
        }

        /// <summary>
        /// A game at the given level, loaded (StateLoading has run NextLevel) and then held in the given state.
        /// </summary>
        GameplayScreen Play(int level, State state)
        {
            GameplayScreen play = Rig.Alone(game, new GameplayScreen());
            GameHarness.Set(play, "_level", level);
            // One frame runs StateLoading, which calls NextLevel and reaches StateReady. Only then
            // is the wanted state forced in.
            game.Run(0);
            Assert.Equal(State.StateReady, GameplayScreen.currentState);
            GameplayScreen.currentState = state;
            return play;
        }

        static int[,] Grid(GameScreen play) { return GameHarness.Get<int[,]>(play, "blockArray"); }
        static int Int(GameplayScreen play, string name) { return GameHarness.Get<int>(play, name); }

        /// <summary>
        /// Fills the 4x4 field (cells 7..10) with 16 blocks of colours 1-4, no two neighbours alike.
        /// </summary>
        static int[,] Fill(GameScreen play)
        {
            int[,] grid = Grid(play);
            for (int x = 7; x <= 10; x++)
                for (int y = 7; y <= 10; y++)
                    grid[x, y] = (x + 2 * y) % 4 + 1;
            return grid;
        }

        /// <summary>
        /// The filled field with a row of three 5s at the top and a pair of 6s down the left.
        /// </summary>
        static void LayOut(GameplayScreen play)
        {
            // Colours 5 and 6 are outside Fill's 1-4, so only the laid-out row and pair can match.
            int[,] grid = Fill(play);
            grid[7, 7] = grid[8, 7] = grid[9, 7] = 5;
            grid[7, 9] = grid[7, 10] = 6;
        }

        [Fact]
        public void MatchesOfTheDifficultysSizeClearAndScoreByLevelWithAComboBonus()
        {
            // normal (3 or more): the row of three clears, 5 points a block times the level
            ScreenManager.gameSettings.gameDifficulty = 1;
            GameplayScreen play = Play(3, State.StatePlaying);
            int score = Int(play, "_score"), blocks = Int(play, "_blocks");
            LayOut(play);
            game.Run(0);
            int[,] grid = Grid(play);
            Assert.Equal(new[] { Empty, Empty, Empty }, new[] { grid[7, 7], grid[8, 7], grid[9, 7] });
            Assert.Equal(new[] { 6, 6 }, new[] { grid[7, 9], grid[7, 10] });
            // Three blocks at 5 points each, times level 3, give 45.
            Assert.Equal(score + 3 * 5 * 3, Int(play, "_score"));
            Assert.Equal(blocks - 1, Int(play, "_blocks"));

            // easy (2 or more): the pair clears too; two matches at once earn the combo, 100 times the level
            ScreenManager.gameSettings.gameDifficulty = 0;
            play = Play(2, State.StatePlaying);
            score = Int(play, "_score"); blocks = Int(play, "_blocks");
            LayOut(play);
            game.Run(0);
            grid = Grid(play);
            Assert.Equal(new[] { Empty, Empty }, new[] { grid[7, 9], grid[7, 10] });
            // Two matches take two off the group count.
            Assert.Equal(blocks - 2, Int(play, "_blocks"));
            // Five blocks (three plus two) at 5 points each, times level 2, give 50. The combo of
            // 100 × 2 = 200 is added a frame later.
            Assert.Equal(score + 5 * 5 * 2, Int(play, "_score"));
            game.Run(0);
            Assert.Equal(score + 5 * 5 * 2 + 100 * 2, Int(play, "_score"));

            // difficult (4 or more): the row of three stays
            ScreenManager.gameSettings.gameDifficulty = 2;
            play = Play(1, State.StatePlaying);
            score = Int(play, "_score");
            LayOut(play);
            game.Run(0);
            // On difficult a row of three is too short, so the 5s stay and no points are scored.
            Assert.Equal(5, Grid(play)[8, 7]);
            Assert.Equal(score, Int(play, "_score"));
        }

        [Fact]
        public void TheRandomizerOnAFieldWithNoColouredBlockChangesNoCell()
        {
            GameplayScreen play = Play(1, State.StatePlaying);
            int[,] grid = Grid(play);
            for (int x = 7; x <= 10; x++)
                for (int y = 7; y <= 10; y++)
                    grid[x, y] = Empty;
            int[] before = grid.Cast<int>().ToArray();
            GameHarness.Call(play, "ChangeOnlyACertainColor");
            Assert.Equal(before, grid.Cast<int>().ToArray());
        }

        /// <summary>
        /// Every roll is the highest that the asked range allows.
        /// </summary>
        class HighRolls : Random
        {
            public override int Next(int maxValue) { return maxValue - 1; }
            public override double NextDouble() { return 0.9999; }
        }

        [Fact]
        public void TheHighestRollsReachTheLastColourTheBottomSideAndTheFifthTrack()
        {
            Func<GameScreen>[] screens =
            {
                () => Play(1, State.Test),
                () => { GameScreen tutorial = Rig.Alone(game, new TutorialGameplayScreen()); game.Run(0); return tutorial; },
            };
            foreach (Func<GameScreen> open in screens)
            {
                GameScreen screen = open();
                Type type = screen.GetType();
                // rand and NextRand are public static fields, so the rigged generators affect
                // every instance of the screen type. The finally block puts fresh ones back so
                // later tests roll normally again.
                type.GetField("rand").SetValue(null, new HighRolls());
                type.GetField("NextRand").SetValue(null, new HighRolls());
                try
                {
                    // Zeroing the whole grid first leaves only the 16 filled cells nonzero. That
                    // is why 0 is among the values expected below.
                    Array.Clear(Grid(screen));
                    int[,] grid = Fill(screen);

                    // the randomizer turns the commonest colour into colour 7, and a colour bomb clears colour 7
                    GameHarness.Call(screen, "ChangeOnlyACertainColor");
                    Assert.Contains(7, grid.Cast<int>());
                    // The 11 dropped on the corner cell is the bomb, and it clears every 7.
                    grid[10, 10] = 11;
                    GameHarness.Call(screen, "CheckForNewlyDroppedBombs");
                    Assert.DoesNotContain(7, grid.Cast<int>());

                    // recolouring every block gives colour 7
                    GameHarness.Call(screen, "ChangeAllBlockColors");
                    // After recolouring, the only values left are 0 outside the field, 7 on the
                    // blocks, and 100 on the cells the bomb emptied.
                    Assert.Equal(new[] { 0, 7, Empty }, grid.Cast<int>().Distinct().OrderBy(v => v));

                    // a new block comes in from the bottom, moving up
                    var blocks = GameHarness.Get<System.Collections.Generic.List<Block>>(screen, "_blocklist");
                    blocks.Clear();
                    GameHarness.Call(screen, "AddNewBlock");
                    // A negative vertical velocity means the block is moving up.
                    Assert.True(blocks.Single().GetBlockVelocityY() < 0);

                    // the fifth track plays
                    GameHarness.Set(screen, "currentTrackPlaying", 0);
                    GameHarness.Call(screen, "PlayGameTrack");
                    Assert.Equal(4, GameHarness.Get<int>(screen, "currentTrackPlaying"));
                }
                finally
                {
                    type.GetField("rand").SetValue(null, new Random());
                    type.GetField("NextRand").SetValue(null, new Random());
                }
            }
        }

        [Fact]
        public void TheArrowKeysSlideARowOnlyWhileTheGameIsPlayed()
        {
            // Keyboard.GetState reads this private static list, so adding a key holds it down. The
            // finally block clears it so no key stays held in later tests.
            var keys = (System.Collections.Generic.List<Keys>)typeof(Keyboard)
                .GetField("_keys", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            GameplayScreen play = Play(1, State.StateReady);
            int[,] grid = Fill(play);
            int[,] before = (int[,])grid.Clone();
            GameHarness.Set(play, "arrowPosition", 0);                      // the top row
            GameHarness.Set(play, "keyCounter", 0);
            keys.Add(Keys.Left);
            try
            {
                game.Run(0);
                // While the game is only Ready, the held key leaves the row alone.
                Assert.Equal(before, grid);
                GameplayScreen.currentState = State.StatePlaying;
                game.Run(0);
                // Sliding left takes the first cell of the row to its end.
                Assert.Equal(new[] { before[8, 7], before[9, 7], before[10, 7], before[7, 7] },
                             new[] { grid[7, 7], grid[8, 7], grid[9, 7], grid[10, 7] });
            }
            finally
            {
                keys.Clear();
            }
        }

        [Fact]
        public void ClearingALevelAddsTheBonusAndTheNextLevelSetsFieldSizeBlocksAndTime()
        {
            // 10 points for each block left on the field, 5 for each second left, then level 4 (trial allows it)
            GameplayScreen play = Play(3, State.StatePlaying);
            int score = Int(play, "_score");
            int[,] grid = Fill(play);
            GameHarness.Set(play, "_timer", 20.0);
            // With no groups left, the next frame completes the level.
            GameHarness.Set(play, "_blocks", 0);
            game.Run(0);
            Assert.Equal(State.StateLevelComplete, GameplayScreen.currentState);
            game.RunUntil(() => GameplayScreen.currentState != State.StateLevelComplete
                             && GameplayScreen.currentState != State.StateEndOfLevel, 15);
            Assert.Equal(State.StateReady, GameplayScreen.currentState);
            Assert.Equal(4, Int(play, "_level"));
            // The bonus is 16 blocks left at 10 points (160) plus 19 seconds at 5 points (95).
            Assert.Equal(score + 16 * 10 + 19 * 5, Int(play, "_score"));
            // Level 4 has 1 + 2 × 4 = 9 groups and 60 + 3 × 4 = 72 seconds.
            Assert.Equal(9, Int(play, "_blocks"));
            Assert.Equal(72.0, GameHarness.Get<double>(play, "_timer"));
            Assert.Equal(6, Int(play, "playFieldSize"));
            grid = Grid(play);
            // A 6x6 field spans cells 6 to 11, so cell 5 stays outside it at 0.
            Assert.True(grid[6, 6] > 0 && grid[5, 6] == 0 && grid[11, 11] > 0);

            // levels 1-3 and from 8 on play on a 4x4 field, 4-7 on 6x6; the time is 60 + 3 a level, at most 99
            foreach (int[] c in new[] { new[] { 1, 4, 63 }, new[] { 7, 6, 81 }, new[] { 8, 4, 84 }, new[] { 20, 4, 99 } })
            {
                play = Play(c[0], State.Test);
                Assert.Equal(c[1], Int(play, "playFieldSize"));
                Assert.Equal(c[2], GameHarness.Get<double>(play, "_timer"));
                Assert.Equal(1 + 2 * c[0], Int(play, "_blocks"));
            }
        }

        [Fact]
        public void ABlockLandingBesideTheFieldWidensItAnEmptyRingNarrowsItAndSixteenEndsTheGame()
        {
            ScreenManager.gameSettings.gameDifficulty = 1;
            GameplayScreen play = Play(1, State.StatePlaying);
            int[,] grid = Fill(play);
            grid[7, 8] = grid[8, 8] = 5;
            var blocks = GameHarness.Get<System.Collections.Generic.List<Block>>(play, "_blocklist");
            // The field's cells start at pixel (133, 72) and are 32 pixels square, so this block
            // is in column 6, row 8. It moves right, toward the field.
            blocks.Add(new Block(new Vector2(133 + 32 * 6, 72 + 32 * 8), 1f, 0f, 5));

            // the block lands at (6,8): the field grows to 6x6 and the block makes a row of three 5s
            game.Run(0);
            Assert.Equal(6, Int(play, "playFieldSize"));
            Assert.Empty(blocks);
            // Widening fills the new ring with empty cells (100), and the three 5s at (6,8), (7,8)
            // and (8,8) clear.
            Assert.True(new[] { grid[6, 8], grid[7, 8], grid[8, 8], grid[6, 6], grid[11, 11] }.All(v => v == Empty));

            // the outer ring is now empty: the field narrows back and the ring leaves the field
            game.Run(0);
            Assert.Equal(4, Int(play, "playFieldSize"));
            // Narrowing turns the ring cells back to 0, marking them as outside the field.
            Assert.True(new[] { grid[6, 8], grid[6, 6], grid[11, 11] }.All(v => v == 0));
            Assert.Equal(State.StatePlaying, GameplayScreen.currentState);

            // at 14x14 one more landing would make 16: the game is over
            GameHarness.Set(play, "playFieldSize", 14);
            // A 14x14 field spans cells 2 to 15, so (2,8) is its left edge. The block of colour 4
            // lands beside it without a match.
            grid[2, 8] = 3;
            blocks.Add(new Block(new Vector2(133 + 32 * 1, 72 + 32 * 8), 1f, 0f, 4));
            game.Run(0);
            Assert.Equal(State.StateGameOver, GameplayScreen.currentState);
        }

        [Fact]
        public void TheTrialEndsAfterLevelFourOrALostGameAndAPaidGamePlaysOn()
        {
            // trial: at the end of level 4 (its bonus counted) comes the trial-over page; A goes back to the main menu
            GameplayScreen play = Play(4, State.StateEndOfLevel);
            GameHarness.Set(play, "endoflevelstate", 4);
            game.Run(0);
            Assert.Equal(State.TrialOver, GameplayScreen.currentState);
            game.Press(PlayerIndex.One, Buttons.A);
            game.RunUntil(() => game.Top<GameplayScreen>() == null, 1);
            Assert.IsType<MainMenuScreen>(game.TopScreen);

            // trial: a lost game ends on the trial-over page too, not the high scores
            play = Play(2, State.StateGameOver);
            // In trial a lost game goes to the trial-over page and never opens the high scores.
            game.RunUntil(() => GameplayScreen.currentState != State.StateGameOver, 4);
            Assert.Equal(State.TrialOver, GameplayScreen.currentState);
            Assert.Null(game.Top<HighScoresScreen>());

            // paid: level 5 follows level 4
            Guide.IsTrialMode = false;
            play = Play(4, State.StateEndOfLevel);
            GameHarness.Set(play, "endoflevelstate", 4);
            game.Run(0);
            Assert.Equal(State.StateReady, GameplayScreen.currentState);
            Assert.Equal(5, Int(play, "_level"));
        }
    }
}
