/*
 * Checks that a Start press on the third controller, once the start screen is up, opens the main
 * menu for that player and sets up the storage device.
 */
using KollectivXbox360;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Kollectiv.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameHarness game;

        public StartTests(GameHarness game)
        {
            this.game = game;
            game.Restart();
        }

        [Fact]
        public void StartPressOnAControllerOpensTheMainMenuForThatPlayer()
        {
            game.Run(3);
            Assert.IsType<StartScreen>(game.TopScreen);

            game.Press(PlayerIndex.Three, Buttons.Start);
            game.Run(1.5);

            Assert.IsType<MainMenuScreen>(game.TopScreen);
            // PlayerIndex.Three has enum value 2, since One is 0.
            Assert.Equal(2, ScreenManager.gameSettings.selPlayerIndex);
            Assert.True(game.Screens.StorageDeviceSetup);
        }
    }
}
