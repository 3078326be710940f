// The front end: the first screens, the main menu's
// carousel and quit question, help, options and buy, driven by the pad the screens read.
using System;
using System.Collections.Generic;
using System.Linq;
using KollectivXbox360;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Kollectiv.Tests
{
    /// <summary>
    /// The "Game" collection gives these tests one shared GameHarness, and xUnit runs the tests of
    /// a collection one at a time. That matters because they change static state such as
    /// ScreenManager.gameSettings and the Guide flags.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameHarness game;

        /// <summary>
        /// xUnit builds a new instance for each test, so Restart runs before every test method.
        /// </summary>
        public MenuTests(GameHarness game)
        {
            this.game = game;
            game.Restart();
        }

        /// <summary>
        /// Turns the carousel one block and lets it come to rest; the block in the middle.
        /// </summary>
        int Turn(MainMenuScreen menu, Buttons direction)
        {
            // Run to a stop: wait for menuMoving to turn false, then run one more Run(0) step
            // before the selected id is read.
            game.Press(PlayerIndex.One, direction);
            game.RunUntil(() => !GameHarness.Get<bool>(menu, "menuMoving"));
            game.Run(0);
            // The ids seen in these tests are 0 Buy, 1 Help, 2 Play and 3 Options; once the game
            // is paid, block 5 appears.
            return GameHarness.Get<int>(menu, "currentlySelectedID");
        }

        [Fact]
        public void TheGameOpensAt1280x720OnTheMenuBackgroundWithPressStartFlyingIn()
        {
            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(StartScreen) }, game.FirstScreens);
            PresentationParameters presentation = game.Game.GraphicsDevice.PresentationParameters;
            Assert.Equal(new Point(1280, 720), new Point(presentation.BackBufferWidth, presentation.BackBufferHeight));

            // The letters' positions are taken before game.Run(1), so the last assertion can check
            // that every single letter has moved.
            List<Letters> letters = GameHarness.Get<List<Letters>>(game.Top<StartScreen>(), "letterList");
            Vector2[] before = letters.Select(l => l.GetPosition()).ToArray();
            game.Run(1);

            BackgroundScreen background = game.Top<BackgroundScreen>();
            SoundEffectInstance music = GameHarness.Get<SoundEffectInstance>(background, "menuTrackInstance");
            Assert.True(music.State == SoundState.Playing && music.IsLooped);
            Assert.NotEmpty(GameHarness.Get<List<MenuBlock>>(background, "blox"));
            Assert.All(letters, l => Assert.NotEqual(before[letters.IndexOf(l)], l.GetPosition()));
        }

        [Fact]
        public void TheCarouselTurnsBothWaysAndQuittingAsksFirst()
        {
            MainMenuScreen menu = game.OpenMainMenu();
            // Worked path: the menu starts on 2. Right gives 3, left returns to 2, and a second
            // left gives 1.
            Assert.Equal(2, GameHarness.Get<int>(menu, "currentlySelectedID"));    // Play
            Assert.Equal(3, Turn(menu, Buttons.DPadRight));                       // Options
            Turn(menu, Buttons.DPadLeft);
            Assert.Equal(1, Turn(menu, Buttons.DPadLeft));                        // Help

            // B on the menu does not exit; it pushes a MessageBoxScreen with the quit question.
            game.Press(PlayerIndex.One, Buttons.B);
            MessageBoxScreen question = Assert.IsType<MessageBoxScreen>(game.TopScreen);
            Assert.Equal("Are you sure you want to quit playing?", GameHarness.Get<string>(question, "message"));
            // B on the question declines it. The test waits until the menu is on top again, and no
            // exit has been requested.
            game.Press(PlayerIndex.One, Buttons.B);
            game.RunUntil(() => game.TopScreen == menu);
            Assert.False(GameHarness.Get<bool>(game.Game, "_shouldExit"));

            // B asks again, and this time A accepts.
            game.Press(PlayerIndex.One, Buttons.B);
            game.Press(PlayerIndex.One, Buttons.A);
            // Game.Exit only asks: the window closes on the next tick of the game loop, which the
            // harness never runs, so the request is read and withdrawn.
            Assert.True(GameHarness.Get<bool>(game.Game, "_shouldExit"));
            // Both flags go back to false, so the shared game updates and draws normally for the
            // next tests.
            GameHarness.Set(game.Game, "_shouldExit", false);
            GameHarness.Set(game.Game, "_suppressDraw", false);
        }

        [Fact]
        public void HelpTurnsItsPagesAndStartsTheTutorial()
        {
            MainMenuScreen menu = game.OpenMainMenu();
            // One turn left from Play (2) lands on Help (1).
            Turn(menu, Buttons.DPadLeft);
            game.Press(PlayerIndex.One, Buttons.A);
            HelpScreen help = Assert.IsType<HelpScreen>(game.TopScreen);
            game.Press(PlayerIndex.One, Buttons.DPadRight);
            Assert.Equal(1, GameHarness.Get<int>(help, "currentPage"));

            // A on the help screen starts the tutorial through a LoadingScreen, which leaves no
            // MainMenuScreen on the stack.
            game.Press(PlayerIndex.One, Buttons.A);
            Assert.IsType<LoadingScreen>(game.TopScreen);
            // currentState is static on TutorialGameplayScreen, so the wait also checks that an
            // instance is on the stack.
            game.RunUntil(() => game.Top<TutorialGameplayScreen>() != null &&
                TutorialGameplayScreen.currentState == TutorialGameplayScreen.GameState.StateReady);
            Assert.Null(game.Top<MainMenuScreen>());
        }

        [Fact]
        public void EachOptionOpensItsChoiceAChangeIsKeptAndRestoringDefaultsClosesTheOptions()
        {
            MainMenuScreen menu = game.OpenMainMenu();
            Turn(menu, Buttons.DPadRight);
            game.Press(PlayerIndex.One, Buttons.A);
            Assert.IsType<KollectivOptions>(game.TopScreen);

            // Each pass moves down one option and opens its pop-up, whose curSelection matches the
            // option number. Only option 1 is changed and accepted with A; the others are closed
            // with B. The result is that slideSensitivity goes from 1 to 2.
            for (int option = 1; option <= 4; option++)
            {
                game.Press(PlayerIndex.One, Buttons.DPadDown);
                game.Press(PlayerIndex.One, Buttons.A);
                OptionsPopUpScreen choice = Assert.IsType<OptionsPopUpScreen>(game.TopScreen);
                Assert.Equal(option, GameHarness.Get<int>(choice, "curSelection"));
                if (option == 1)
                    game.Press(PlayerIndex.One, Buttons.DPadRight);   // Normal to Higher
                game.Press(PlayerIndex.One, option == 1 ? Buttons.A : Buttons.B);
                Assert.IsType<KollectivOptions>(game.TopScreen);
            }
            Assert.Equal(2, ScreenManager.gameSettings.slideSensitivity);

            // The fifth press down from the top reaches Restore Defaults, whose pop-up reports
            // curSelection 0.
            game.Press(PlayerIndex.One, Buttons.DPadDown);            // round to Restore Defaults
            game.Press(PlayerIndex.One, Buttons.A);
            Assert.Equal(0, GameHarness.Get<int>(game.Top<OptionsPopUpScreen>(), "curSelection"));
            // Confirming puts slideSensitivity back to 1 and closes the options as well, leaving
            // the menu itself on top.
            game.Press(PlayerIndex.One, Buttons.A);
            Assert.Equal(1, ScreenManager.gameSettings.slideSensitivity);
            Assert.Same(menu, game.TopScreen);
        }

        [Fact]
        public void BuyingInTrialFailsBackToTheMenuAndOncePaidTheMenuShowsHighScores()
        {
            MainMenuScreen menu = game.OpenMainMenu();
            Turn(menu, Buttons.DPadLeft);
            // Two turns left from Play give 1 and then 0, the Buy block.
            Assert.Equal(0, Turn(menu, Buttons.DPadLeft));                        // Buy
            game.Press(PlayerIndex.One, Buttons.A);
            Assert.IsType<PurchasePopUpScreen>(game.TopScreen);
            // Guide.IsVisible is still false here, so accepting the offer leads to
            // PopupFailToBuyScreen.
            game.Press(PlayerIndex.One, Buttons.A);
            Assert.IsType<PopupFailToBuyScreen>(game.TopScreen);
            game.Press(PlayerIndex.One, Buttons.B);
            Assert.Same(menu, game.TopScreen);

            game.Press(PlayerIndex.One, Buttons.A);
            Guide.IsVisible = true;                                               // the marketplace opens
            game.Press(PlayerIndex.One, Buttons.A);
            Assert.IsType<PurchasePopUpScreen>(game.TopScreen);                   // the offer waits for it
            Guide.IsTrialMode = false;                                            // bought there
            Guide.IsVisible = false;
            game.Run(0);                                                          // the offer closes
            game.Run(0);                                                          // the menu refreshes
            // The menu's block ids are read after the refresh: block 5 is added and Buy (0) is
            // gone.
            IEnumerable<int> blocks = GameHarness.Get<List<mainMenuBlock>>(menu, "menuBlockList").Select(b => b.blockID);
            Assert.Contains(5, blocks);
            Assert.DoesNotContain(0, blocks);
        }
    }
}
