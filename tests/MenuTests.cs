/*
 * Drives whole game runs with scripted pad input and checks the menus through the drawn screen
 * lines, the output log and the screen stack. Each GameRun.Play call starts a fresh run from the
 * main menu. Script lines name buttons, optionally prefixed with a pad number such as 2:, and a
 * line holding only a number runs that many frames, which the trial timer shows to be 60 per
 * second. Screen lines show textures in angle brackets and separate entries with " | ", and the
 * helpers here parse that layout.
 */
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;

namespace AvaBash.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// This prefix is drawn before the highlighted entry, so the helpers and assertions find
        /// entries by the text that follows it.
        /// </summary>
        const string SelectedMark = "<Assets\\textures\\selected> | ";

        /// <summary>
        /// Play menu, Waggle, A joins Player One, Start starts, A closes the scoring explanation:
        /// the round is running when these lines end.
        /// </summary>
        const string ToWaggleRound = "A\n\nA\n60\nA\n\nStart\n200\nA\n300\n";

        /// <summary>
        /// The entry drawn on the selected texture in the last screen line.
        /// </summary>
        static string Selected()
        {
            // The last line holding the mark is the final frame's highlighted menu, and
            // LastIndexOf picks the last highlight within that line. The entry ends at the next "
            // | ", so some text must follow it, such as the description at the end of the main
            // menu line.
            string line = GameRun.ScreenLines().Last(l => l.Contains(SelectedMark));
            string rest = line.Substring(line.LastIndexOf(SelectedMark) + SelectedMark.Length);
            return rest.Substring(0, rest.IndexOf(" | "));
        }

        static string LastLine()
        {
            return GameRun.ScreenLines().Last();
        }

        /// <summary>
        /// How many times a screen line holding the text came on after one without it.
        /// </summary>
        static int Appearances(string text)
        {
            string[] lines = GameRun.ScreenLines();
            // Counts runs of lines, not single lines: a box drawn for many frames counts once, and
            // a second appearance needs a frame without it in between. For example, the lines box,
            // box, menu, box give 2.
            return lines.Where((l, i) => l.Contains(text) && (i == 0 || !lines[i - 1].Contains(text))).Count();
        }

        static int Count(string text)
        {
            // Matches whole log lines exactly, with "\r" trimmed, so a longer line that merely
            // contains the text is not counted.
            return GameRun.Output.Split('\n').Count(l => l.TrimEnd('\r') == text);
        }

        [Fact]
        public void MainMenuMovesAndOpensItsMenus()
        {
            // Pad down, then stick down and stick up: the stick moves the selection just as the
            // pad does, which leaves it one entry below Play.
            AvaBashGame game = GameRun.Play("DPadDown\n\nLeftThumbstickDown\n\nLeftThumbstickUp\n");
            Assert.Equal("Tell A Friend", Selected());

            GameRun.Play("A\n10\n");
            Assert.Contains("Play Menu | " + SelectedMark + "Waggle", LastLine());

            // Up from Play wraps to Exit, and up again reaches Bonus Games, which opens the Avatar
            // Cash Dash menu.
            GameRun.Play("DPadUp\n\nDPadUp\n\nA\n10\n");
            Assert.Contains("Avatar Cash Dash | " + SelectedMark + "Gold Rush", LastLine());

            // Back on the main menu and choosing Exit both open the same confirm-exit box.
            game = GameRun.Play("Back\n10\n");
            Assert.IsType<MessageBoxScreen>(game.Top());
            Assert.Contains(Resources.ConfirmExit, LastLine());

            game = GameRun.Play("DPadUp\n\nA\n10\n");
            Assert.IsType<MessageBoxScreen>(game.Top());
            Assert.Contains(Resources.ConfirmExit, LastLine());
        }

        [Fact]
        public void TrialPlayMenuGamesShowTheNotAvailableBoxAndTheBoughtGameLoadsThem()
        {
            // Simple, Alternate, Quick Fingers and Relaxed in turn: each box is closed with A;
            // X on the first offers Buy, which here is the sign-in Guide.
            AvaBashGame game = GameRun.Play("A\n\nDPadDown\n\nDPadDown\n\nA\n20\nX\n20\nA\n20\n"
                + "DPadDown\n\nA\n20\nA\n20\nDPadDown\n\nA\n20\nA\n20\nDPadDown\n\nA\n20\nA\n20\nDPadDown\n20\n");

            string[] lines = GameRun.ScreenLines();
            foreach (string entry in new[] { "Simple", "Alternate", "Quick Fingers", "Relaxed" })
            {
                Assert.Contains(lines, l => l.Contains(SelectedMark + entry + " | ")
                    && l.Contains(Resources.NotAvailableInTrial.Replace("\n", "\\n")));
            }
            Assert.Equal(1, Count("guide: sign in"));
            Assert.IsType<MenuScreen>(game.Top());
            // The final DPadDown from Relaxed wraps around to Waggle.
            Assert.Equal("Waggle", Selected());

            // The same moves in a bought game load the login screen, and no trial box appears.
            game = GameRun.Play("A\n\nDPadDown\n\nDPadDown\n\nA\n60\n", bought: true);
            Assert.IsType<LoginScreen>(game.Top());
            Assert.DoesNotContain(GameRun.ScreenLines(), l => l.Contains("not available in the trial"));
        }

        [Fact]
        public void TellAFriendSendsTheInvitationFromThePadsGamerOrShowsTheCannotSendBox()
        {
            string invitation = string.Format(Resources.TellAFriendMessage, Resources.GameName);
            Assert.Contains("AvaBash", invitation);

            // With Alice and Bob named as gamers, pads 1 and 2 each send the invitation exactly
            // once. Pad 3 gets the cannot-send box and is that box's controlling player.
            AvaBashGame game = GameRun.Play("DPadDown\n\nA\n\n2:A\n\n3:A\n20\n", "Alice,Bob");
            Assert.Equal(1, Count("guide: message from Alice: " + invitation));
            Assert.Equal(1, Count("guide: message from Bob: " + invitation));
            Assert.IsType<MessageBoxScreen>(game.Top());
            Assert.Equal(PlayerIndex.Three, game.Top().ControllingPlayer);
            Assert.Contains(Resources.CannotSendMessage, LastLine());

            // Repeats the same presses from the pause menu of a running round, so the box is drawn
            // over the pause menu.
            game = GameRun.Play(ToWaggleRound + "Start\n40\nDPadDown\n\nA\n\n2:A\n\n3:A\n20\n", "Alice,Bob");
            Assert.Equal(1, Count("guide: message from Alice: " + invitation));
            Assert.Equal(1, Count("guide: message from Bob: " + invitation));
            Assert.IsType<MessageBoxScreen>(game.Top());
            Assert.Contains(Resources.CannotSendMessage, LastLine());
            Assert.Contains("Pause Menu", LastLine());
        }

        [Fact]
        public void CreditsScrollAndBReturnsToTheMainMenu()
        {
            AvaBashGame game = GameRun.Play("DPadDown\n\nDPadDown\n\nA\n120\n");
            CreditScreen credits = Assert.IsType<CreditScreen>(game.Top());
            Assert.Contains(GameRun.ScreenLines(), l => l.StartsWith("<Assets\\backgrounds\\ground> | Credits x16 | "));
            // Reads the private tickerTape field and its position by reflection. If either field
            // is renamed, GetField returns null and the test fails with an exception.
            object tickerTape = typeof(CreditScreen).GetField("tickerTape", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(credits);
            Vector2 position = (Vector2)typeof(TickerTape).GetField("position", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tickerTape);
            // After 120 frames, X must sit more than 50 pixels to the left of the viewport's right
            // edge.
            Assert.True(position.X < game.Screens().ViewPort.Width - 50, "the credits have not moved: " + position.X);

            game = GameRun.Play("DPadDown\n\nDPadDown\n\nA\n120\nB\n120\n");
            // B unloads the credits and leaves only the background and a rebuilt main menu with
            // Play selected.
            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MenuScreen) },
                         game.Screens().GetScreens().Select(s => s.GetType()));
            Assert.Contains("Main Menu | " + SelectedMark + "Play", LastLine());
        }

        [Fact]
        public void ExitAsksAndTheTrialEndsOnTheTrialOverScreenWhileTheBoughtGameEnds()
        {
            // No keeps the menu; Yes shows the trial-over screen; X there offers Buy (sign-in
            // Guide); A exits, so the X after it is never read.
            AvaBashGame game = GameRun.Play("DPadUp\n\nA\n30\nB\n30\nA\n30\nA\n120\nX\n\nA\n\nX\n");
            // The confirm-exit box came on twice: once answered with B and once with A.
            Assert.Equal(2, Appearances(Resources.ConfirmExit));
            Assert.IsType<TrialOverScreen>(game.Top());
            Assert.Contains("Your trial is over", LastLine());
            // Exactly one sign-in Guide call is made, from the X pressed before A.
            Assert.Equal(1, Count("guide: sign in"));

            // A bought game ends at Yes: no trial screen, and the menu reads no more input.
            game = GameRun.Play("DPadUp\n\nA\n30\nA\n120\nDPadDown\n\n", bought: true);
            Assert.DoesNotContain(game.Screens().GetScreens(), s => s is TrialOverScreen || s is LoadingScreen);
            Assert.DoesNotContain(GameRun.ScreenLines(), l => l.Contains("Your trial is over"));
            Assert.Equal(1, Count("cue: swoosh"));
        }

        [Fact]
        public void PauseMenuResumesTheGameAndQuitGoesBackToTheMainMenu()
        {
            // Start pauses the round, and A on Resume closes the pause menu, which leaves the game
            // screen on top.
            AvaBashGame game = GameRun.Play(ToWaggleRound + "Start\n40\nA\n40\n");
            Assert.IsType<ButtonBashGameScreen>(game.Top());
            Assert.Contains(GameRun.ScreenLines(), l => l.Contains("Pause Menu | " + SelectedMark + "Resume"));
            string music = GameRun.Output.Split('\n').Last(l => l.StartsWith("music: ")).TrimEnd('\r');
            // The last music started is the round's track.
            Assert.Equal("music: Assets\\Audio\\Wavs\\TheChase", music);

            // Back also pauses; Quit asks Yes/No, and Yes loads the main menu.
            game = GameRun.Play(ToWaggleRound + "Back\n40\nDPadUp\n\nA\n30\nA\n120\n");
            string[] lines = GameRun.ScreenLines();
            // DPadUp from Resume wraps to Quit, and Quit's Yes/No box shows the confirm-quit text.
            Assert.Contains(lines, l => l.Contains(SelectedMark + "Quit | ") && l.Contains(Resources.ConfirmQuitGame));
            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MenuScreen) },
                         game.Screens().GetScreens().Select(s => s.GetType()));
            Assert.Contains("Main Menu | " + SelectedMark + "Play", LastLine());
        }

        [Fact]
        public void MenusWrapBothWaysIgnoreAnInactiveMenuAndCancelBackToTheMainMenu()
        {
            GameRun.Play("DPadUp\n");
            // Up from the first entry wraps around to the last.
            Assert.Equal("Exit", Selected());
            GameRun.Play("DPadUp\n\nLeftThumbstickDown\n");
            // Down from the last entry wraps around to the first.
            Assert.Equal("Play", Selected());
            GameRun.Play("A\n\nDPadUp\n");
            Assert.Equal("Relaxed", Selected());

            // Back from each submenu rebuilds the main menu with Play selected.
            GameRun.Play("A\n\nDPadDown\n\nBack\n\nDPadUp\n\nDPadUp\n\nA\n\nDPadDown\n\nBack\n10\n");
            Assert.Contains(GameRun.ScreenLines(), l => l.Contains("Avatar Cash Dash | <Assets\\textures\\notSelected> | Gold Rush | " + SelectedMark + "Rare Coins"));
            Assert.Contains("Main Menu | " + SelectedMark + "Play", LastLine());

            // Credits makes the menu inactive, so Back in the same frame does not ask to exit.
            AvaBashGame game = GameRun.Play("DPadDown\n\nDPadDown\n\nA Back\n120\n");
            Assert.IsType<CreditScreen>(game.Top());
            Assert.DoesNotContain(GameRun.ScreenLines(), l => l.Contains(Resources.ConfirmExit));

            // No pad reaches an inactive menu's select, so the menu is asked directly.
            Menu menu = new Menu("Test", null);
            // When the menu is inactive it raises neither event. When it is active, each event
            // carries the player index that was passed in.
            MenuItem item = new MenuItem(Vector2.Zero);
            string raised = "";
            item.OnSelect += (sender, e) => raised += "select " + e.PlayerIndex + ";";
            item.OnCancel += (sender, e) => raised += "cancel " + e.PlayerIndex + ";";
            menu.AddMenuItem(item);
            menu.IsActive = false;
            menu.SelectMenuItem(PlayerIndex.Two);
            menu.CancelMenuItem(PlayerIndex.Two);
            Assert.Equal("", raised);
            menu.IsActive = true;
            menu.SelectMenuItem(PlayerIndex.Two);
            menu.CancelMenuItem(PlayerIndex.Three);
            Assert.Equal("select Two;cancel Three;", raised);
        }

        [Fact]
        public void TrialTimerEndsTheTrialAt300SecondsAndNotInABoughtGame()
        {
            AvaBashGame game = GameRun.Play("17999\n");
            Assert.False(game.Screens().TrialOver);
            // 17999 frames at 60 per second come to 299.98 s, just short of the 300 s limit.
            Assert.InRange(game.Screens().ElapsedTrialTime, 299.9f, 300f);
            Assert.IsType<MenuScreen>(game.Top());

            // 18000 frames are 300 s: the loading screen for the trial-over screen comes on
            // that frame.
            game = GameRun.Play("18000\n40\n");
            string firstLoading = GameRun.Output.Split('\n').First(l => l.Contains("Loading"));
            // The loading screen is first logged on frame 18000 itself, not one frame later.
            Assert.StartsWith("frame 18000: ", firstLoading);
            Assert.True(game.Screens().TrialOver);
            Assert.IsType<TrialOverScreen>(game.Top());

            game = GameRun.Play("18040\n", bought: true);
            // A bought game never counts trial time.
            Assert.Equal(0f, game.Screens().ElapsedTrialTime);
            Assert.IsType<MenuScreen>(game.Top());
        }
    }
}
