/*
 * Runs the game for 60 frames and checks the opening state. The main menu must be on top of the
 * background screen and the theme music must have started. The entries must be drawn in order with
 * Play selected and its description at the end of the line.
 */
using System.Linq;
using Xunit;

namespace AvaBash.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheGameStartsOnTheMainMenuWithTheThemeMusic()
        {
            AvaBashGame game = GameRun.Play("60\n");

            Assert.IsType<MenuScreen>(game.Top());
            Assert.IsType<BackgroundScreen>(game.Screens().GetScreens()[0]);
            Assert.Contains("music: Assets\\Audio\\Wavs\\Happy Boy Theme", GameRun.Output);
            Assert.Contains(GameRun.ScreenLines(), l => l.Contains("Main Menu | <Assets\\textures\\selected> | Play | <Assets\\textures\\notSelected> | Tell A Friend")
                && l.Contains("Credits") && l.Contains("Bonus Games") && l.EndsWith("Exit | Play a new game."));
        }
    }
}
