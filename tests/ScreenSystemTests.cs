using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace AvaBash.Tests
{
    public class ScreenSystemTests
    {
        // Main menu: Play, Waggle; on the login screen pad 1 joins and starts the round, whose
        // game screen puts the scoring explanation on top of itself.
        const string ToScoringExplanation = "A\n\nA\n40\nA\n\nStart\n150\n";

        [Fact]
        public void ASlowLoadFromTheMainMenuShowsLoadingAndEndsWithJustTheLoadedScreens()
        {
            AvaBashGame game = GameRun.Play("30\n");
            ScreenManager manager = game.Screens();
            BackgroundScreen background = new BackgroundScreen();
            MenuScreen menu = new MenuScreen();

            TextWriter oldOut = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                LoadingScreen.Load(manager, true, null, background, menu);

                // The frames as Game.Run steps them, 1/60 s each, after the 30 already played.
                TimeSpan step = TimeSpan.FromTicks(166667);
                TimeSpan total = TimeSpan.FromTicks(step.Ticks * 30);
                for (int frame = 0; frame < 90; frame++)
                {
                    total += step;
                    GameTime gameTime = new GameTime(total, step, total, step);
                    game.GraphicsDevice.Frame++;
                    manager.Update(gameTime);
                    manager.Draw(gameTime);
                    game.GraphicsDevice.Present();
                }
            }
            finally
            {
                Console.SetOut(oldOut);
            }

            Assert.Equal(new GameScreen[] { background, menu }, manager.GetScreens());
            Assert.Contains(output.ToString().Split('\n'), l => l.StartsWith("frame ") && l.Contains("Loading"));
        }

        [Fact]
        public void AScreenCoveredByAnotherGoesOffAndComesBackWhenTheTopOneExits()
        {
            AvaBashGame game = GameRun.Play(ToScoringExplanation);

            GameScreen[] screens = game.Screens().GetScreens();
            Assert.Equal(2, screens.Length);
            Assert.IsType<ButtonBashGameScreen>(screens[0]);
            Assert.IsType<ScoringExplainScreen>(screens[1]);
            Assert.Equal(ScreenState.Hidden, screens[0].ScreenState);
            Assert.False(screens[0].IsActive);
            Assert.True(screens[1].IsActive);

            // A dismisses the explanation; the game screen transitions back on (3 s).
            game = GameRun.Play(ToScoringExplanation + "A\n\n240\n");

            GameScreen gameScreen = Assert.Single(game.Screens().GetScreens());
            Assert.IsType<ButtonBashGameScreen>(gameScreen);
            Assert.Equal(ScreenState.Active, gameScreen.ScreenState);
            Assert.True(gameScreen.IsActive);
        }

        [Fact]
        public void OnlyTheTopScreenGetsTheInput()
        {
            // Back opens the exit box over the main menu; DPadDown while it is up, B to close it,
            // then DPadDown again.
            AvaBashGame game = GameRun.Play("Back\n20\nDPadDown\n\nB\n20\nDPadDown\n\n");

            string[] boxLines = GameRun.ScreenLines().Where(l => l.Contains("Are you sure you want to exit?")).ToArray();
            Assert.NotEmpty(boxLines);
            // The box is a popup: the menu stays drawn beneath it, but its selection did not move.
            Assert.All(boxLines, l => Assert.Contains("Main Menu | <Assets\\textures\\selected> | Play", l));
            // B went to the box alone: the menu's own B (the avatar's laugh) did not play.
            Assert.DoesNotContain("cue: fart", GameRun.Output);

            Assert.IsType<MenuScreen>(game.Top());
            Assert.Single(GameRun.Output.Split('\n'), l => l.TrimEnd('\r') == "cue: swoosh");
            Assert.Contains("<Assets\\textures\\selected> | Tell A Friend", GameRun.ScreenLines().Last());
        }

        [Fact]
        public void AHeldButtonIsOnePressAndAnyPadServesAScreenWithNoControllingPlayer()
        {
            // A held on two frames selects Play once: the Play menu opens and Waggle is not chosen.
            AvaBashGame game = GameRun.Play("A\nA\n30\n");

            Assert.IsType<MenuScreen>(game.Top());
            Assert.Equal(2, game.Screens().GetScreens().Length);
            Assert.Single(GameRun.Output.Split('\n'), l => l.TrimEnd('\r') == "cue: metalscrape");
            Assert.Contains("Play Menu | <Assets\\textures\\selected> | Waggle", GameRun.ScreenLines().Last());

            // The menu listens to any pad and passes on which one pressed: pad 2 picks Tell A
            // Friend, and the message goes out from pad 2's gamer.
            GameRun.Play("DPadDown\n\n2:A\n\n", "Ann,Bob");

            Assert.Contains("guide: message from Bob: ", GameRun.Output);
            Assert.DoesNotContain("guide: message from Ann", GameRun.Output);
        }
    }
}
