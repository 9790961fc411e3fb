using System;
using System.Linq;
using Xunit;

namespace AvaBash.Tests
{
    /// <summary>
    /// The login screen and the pedestal races of ButtonBashGameScreen: Waggle, Simple, Alternate
    /// and the bonus games, played from the main menu with pad input.
    /// </summary>
    public class RaceGameTests
    {
        // Main menu keys that open a game's login screen.
        const string Waggle = "A\n\nA\n";
        const string Simple = "A\n\nDPadDown\n\nDPadDown\n\nA\n";
        const string Alternate = "A\n\nDPadDown\n\nDPadDown\n\nDPadDown\n\nA\n";
        const string GoldRush = "DPadDown\n\nDPadDown\n\nDPadDown\n\nA\n\nA\n";

        // From the login screen: wait for it, join (pad 1), start, wait for the round, continue
        // past the scoring explanation, wait for the countdown (its cue plays for 300 frames).
        const string Join = "60\nA\n\n";
        const string StartRound = "Start\n200\nA\n";
        const string StartToPlay = StartRound + "300\n";

        // A human needs 91 steps of 0.05 to raise the pedestal from its start to the top.
        const int StepsToWin = 91;
        const float StartHeight = -2.5133057f;

        [Fact]
        public void WagglingTheStickFromSideToSideWinsWaggle()
        {
            string play = Repeat("LeftThumbstickRight\nLeftThumbstickLeft\n", StepsToWin / 2) + "LeftThumbstickRight\n";

            AvaBashGame game = PlayRound(Waggle, play);

            AssertRoundRan("waggle", Frames(Waggle + Join + StartToPlay + play));
            AssertHumanWon(game);
        }

        [Fact]
        public void WagglingFromTheFirstFrameOfTheCountdownCountsOnlyOnceItIsOver()
        {
            // The countdown's cue plays for 300 frames from the first frame after the scoring
            // explanation; all through it, GO! included, the pedestal stays down.
            string countdown = Repeat("LeftThumbstickRight\nLeftThumbstickLeft\n", 150);

            AvaBashGame game = GameRun.Play(Waggle + Join + StartRound + countdown);

            Assert.Contains(GameRun.ScreenLines(), l => l.StartsWith("GO!"));
            Assert.Equal(StartHeight, game.Screens().Pedestal1.Position.Y, 3);

            // Waggling on, the player wins with the 91st crossing after the countdown.
            string play = countdown + Repeat("LeftThumbstickRight\nLeftThumbstickLeft\n", StepsToWin / 2) + "LeftThumbstickRight\n";

            game = GameRun.Play(Waggle + Join + StartRound + play + "700\nA\n200\n");

            AssertRoundRan("waggle", Frames(Waggle + Join + StartRound + play));
            AssertHumanWon(game);
        }

        [Fact]
        public void BashingAWinsSimple()
        {
            string play = Repeat("A\n\n", StepsToWin - 1) + "A\n";

            // Presses after the win neither score nor leave before "Press A to Continue" shows.
            AvaBashGame game = PlayRound(Simple, play, after: Repeat("\nA\n", 9), bought: true);

            AssertRoundRan("aButton", Frames(Simple + Join + StartToPlay + play));
            AssertHumanWon(game);
        }

        [Fact]
        public void PressingAAndBInTurnWinsAlternate()
        {
            string play = Repeat("A\nB\n", StepsToWin / 2) + "A\n";

            AvaBashGame game = PlayRound(Alternate, play, bought: true);

            AssertRoundRan("alternateButton", Frames(Alternate + Join + StartToPlay + play));
            AssertHumanWon(game);
        }

        [Fact]
        public void ABonusGameRunsThePedestalRaceAndTheComputerWinsWhenTheHumanDoesNotPlay()
        {
            // The slowest computer player needs about 17 s; the fanfare and applause take ten more
            // before the prompt.
            AvaBashGame game = GameRun.Play(GoldRush + Join + StartToPlay + "1700\nA\n200\n");

            AssertRoundRan("aButton", -1);
            PlayerScoreTable scores = game.Screens().PlayerScores;
            PlayerScore human = scores.Single(s => s.Player == "Player One");
            Assert.Equal(PlayerScore.PlayerTypes.Player, human.PlayerType);
            Assert.True(human.CurrentPlace > 1);
            Assert.Equal(0, human.FirstPlaces);
            Assert.Equal(StartHeight, human.Score, 3);
            Assert.Equal(PlayerScore.PlayerTypes.AI, scores.Single(s => s.CurrentPlace == 1 && s.FirstPlaces == 1).PlayerType);
            Assert.Equal(4, scores.Count);
        }

        [Fact]
        public void TwoPlayersJoinAndBothPedestalsCount()
        {
            // Ann makes the 91 crossings, Bob stops after 60.
            string play = Repeat("LeftThumbstickRight 2:LeftThumbstickRight\nLeftThumbstickLeft 2:LeftThumbstickLeft\n", 30)
                + Repeat("LeftThumbstickRight\nLeftThumbstickLeft\n", 15) + "LeftThumbstickRight\n";

            AvaBashGame game = PlayRound(Waggle, play, join: "60\nA\n2:A\n", gamers: "Ann,Bob");

            Assert.Contains(GameRun.ScreenLines(), l => l.Contains("Pad 1: Ann has joined | Pad 2: Bob has joined"));
            PlayerScoreTable scores = game.Screens().PlayerScores;
            Assert.Equal(4, scores.Count);
            Assert.Equal(1, scores.Single(s => s.Player == "Ann" && s.PlayerType == PlayerScore.PlayerTypes.Player).CurrentPlace);
            PlayerScore bob = scores.Single(s => s.Player == "Bob" && s.PlayerType == PlayerScore.PlayerTypes.Player);
            Assert.Equal(2, bob.CurrentPlace);
            Assert.Equal(StartHeight + 60 * 0.05f, bob.Score, 3);
            Assert.Equal(2, scores.Count(s => s.PlayerType == PlayerScore.PlayerTypes.AI && s.CurrentPlace > 2));
        }

        [Fact]
        public void AlternateCountsAPressOnlyWhenItDiffersFromTheLastOne()
        {
            // A, A, A, B, B, A: three steps.
            AvaBashGame game = GameRun.Play(Alternate + Join + StartToPlay + "A\n\nA\n\nA\nB\n\nB\nA\n30\n", bought: true);

            Assert.IsType<ButtonBashGameScreen>(game.Top());
            Assert.Equal(StartHeight + 3 * 0.05f, game.Screens().Pedestal1.Position.Y, 3);
        }

        [Fact]
        public void WaggleCountsOnlyCrossingsOfTheHalfWayMarkFromSideToSide()
        {
            // Right held, back to the middle and right again, left held, then right: three steps.
            string play = "LeftThumbstickRight\n30\nLeftThumbstickRight\nLeftThumbstickRight\n"
                + "LeftThumbstickLeft\nLeftThumbstickLeft\nLeftThumbstickLeft\nLeftThumbstickRight\n30\n";

            AvaBashGame game = GameRun.Play(Waggle + Join + StartToPlay + play);

            Assert.IsType<ButtonBashGameScreen>(game.Top());
            Assert.Equal(StartHeight + 3 * 0.05f, game.Screens().Pedestal1.Position.Y, 3);
        }

        [Fact]
        public void AJoinsOnceBLeavesAndStartWithNobodyJoinedDoesNothing()
        {
            AvaBashGame game = GameRun.Play(Waggle + "60\nA\n\nA\n\nB\n\nStart\n120\n");

            string[] lines = GameRun.ScreenLines();
            Assert.Contains(lines, l => l.Contains("Pad 1: Player One has joined"));
            Assert.StartsWith("<Assets\\backgrounds\\ground> | Join the game x16 | Pad 1: Player One, press A to join", lines.Last());
            Assert.IsType<LoginScreen>(game.Top());
        }

        [Fact]
        public void AOnAPadWithNobodySignedInOpensTheSignInGuideAndJoinsNobody()
        {
            AvaBashGame game = GameRun.Play(Waggle + "60\n2:A\n\n2:Start\n\nStart\n120\n");

            Assert.Contains("guide: sign in", GameRun.Output);
            Assert.Contains("Pad 1: Player One, press A to join | Pad 2: press A to sign in", GameRun.ScreenLines().Last());
            Assert.IsType<LoginScreen>(game.Top());
        }

        [Fact]
        public void BOrBackWithNobodyJoinedGoesBackToTheMainMenu()
        {
            foreach (string cancel in new[] { "B", "Back" })
            {
                AvaBashGame game = GameRun.Play(Waggle + "60\n" + cancel + "\n120\n");

                Assert.IsType<MenuScreen>(game.Top());
                Assert.IsType<BackgroundScreen>(game.Screens().GetScreens()[0]);
                Assert.StartsWith("<Assets\\backgrounds\\ground> | <Assets\\textures\\blank> | <Assets\\backgrounds\\clouds>", GameRun.ScreenLines().Last());
                Assert.Contains("Main Menu | <Assets\\textures\\selected> | Play", GameRun.ScreenLines().Last());
            }
        }

        [Fact]
        public void EachRoundExplainsItsScoringAgain()
        {
            string round = Join + StartToPlay + Repeat("LeftThumbstickRight\nLeftThumbstickLeft\n", 46) + "700\nA\n200\n";

            AvaBashGame game = GameRun.Play(Waggle + round + Waggle + Join + "Start\n200\n");

            Assert.IsType<ScoringExplainScreen>(game.Top());
            Assert.EndsWith("<Assets\\backgrounds\\waggle> |  | <Assets\\buttons\\smallA> | Continue", GameRun.ScreenLines().Last());
        }

        /// <summary>
        /// Opens the game from the main menu, joins, starts, plays, waits for the prompt and
        /// presses A to go back to the main menu.
        /// </summary>
        static AvaBashGame PlayRound(string game, string play, string after = "", string join = Join,
                                     string gamers = null, bool bought = false)
        {
            return GameRun.Play(game + join + StartToPlay + play + after + "700\nA\n200\n", gamers, bought);
        }

        /// <summary>
        /// Checks that the round ran in order: joined, the scoring explanation with the game's
        /// background, the countdown, the fanfare and applause, the prompt to continue (ten
        /// seconds after the win, five of fanfare and five of applause, when winFrame is known) and
        /// the main menu after A.
        /// </summary>
        static void AssertRoundRan(string background, int winFrame)
        {
            AssertInOrder("has joined",
                          "<Assets\\backgrounds\\" + background + "> |  | <Assets\\buttons\\smallA> | Continue",
                          "cue: 321go", ": GO!", "cue: fanfare", "cue: applause", GameRun.PressToContinue,
                          "Main Menu | <Assets\\textures\\selected> | Play");

            string[] countdown = GameRun.ScreenLines().Select(l => l.Split(" | ")[0])
                                        .Where(t => new[] { "5", "4", "3", "2", "1", "GO!" }.Contains(t)).Distinct().ToArray();
            Assert.Equal(new[] { "5", "4", "3", "2", "1", "GO!" }, countdown);

            if (winFrame >= 0)
            {
                string promptLine = GameRun.Output.Split('\n').First(l => l.StartsWith("frame ") && l.Contains(GameRun.PressToContinue));
                int promptFrame = GameRun.FrameOf(promptLine);
                Assert.InRange(promptFrame - winFrame, 600, 605);
            }
        }

        static void AssertHumanWon(AvaBashGame game)
        {
            PlayerScoreTable scores = game.Screens().PlayerScores;
            PlayerScore human = scores.Single(s => s.PlayerType == PlayerScore.PlayerTypes.Player);
            Assert.Equal("Player One", human.Player);
            Assert.Equal(1, human.CurrentPlace);
            Assert.Equal(1, human.FirstPlaces);
            Assert.Equal(3, scores.Count(s => s.PlayerType == PlayerScore.PlayerTypes.AI && s.CurrentPlace > 1));
        }

        static void AssertInOrder(params string[] parts)
        {
            int at = 0;
            foreach (string part in parts)
            {
                int found = GameRun.Output.IndexOf(part, at, StringComparison.Ordinal);
                Assert.True(found >= 0, "Not printed in order: " + part);
                at = found + part.Length;
            }
        }

        static string Repeat(string lines, int times)
        {
            return string.Concat(Enumerable.Repeat(lines, times));
        }

        /// <summary>
        /// The number of frames the input lines make (a number N is N frames).
        /// </summary>
        static int Frames(string input)
        {
            int frames = 0;
            foreach (string line in input.TrimEnd('\n').Split('\n'))
            {
                int n;
                frames += int.TryParse(line, out n) ? n : 1;
            }
            return frames;
        }
    }
}
