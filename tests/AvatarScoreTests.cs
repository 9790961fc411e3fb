using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;

namespace AvaBash.Tests
{
    public class AvatarScoreTests
    {
        // Main menu -> Play -> Waggle, the pads that join press A, a joined pad presses Start, the
        // scoring explanation is continued with A and the countdown runs out.
        const string ToWaggle = "A\n\nA\n60\n{0}\n\n{1}\n200\nA\n400\n";

        /// <summary>
        /// Waggles the left stick of the given pads in step, one crossing a frame, for 100 frames
        /// (91 crossings reach the top), the pads in stopEarly for the first 60 frames only, then
        /// waits for the fanfare and applause to finish.
        /// </summary>
        static string Waggle(int[] pads, params int[] stopEarly)
        {
            StringBuilder input = new StringBuilder();
            for (int i = 0; i < 100; i++)
            {
                string side = i % 2 == 0 ? ":LeftThumbstickRight" : ":LeftThumbstickLeft";
                input.AppendLine(string.Join(" ", pads.Concat(i < 60 ? stopEarly : new int[0]).Select(p => p + side)));
            }
            input.Append("700\n");
            return input.ToString();
        }

        static string[] Cues()
        {
            return GameRun.Output.Split('\n').Where(l => l.StartsWith("cue: "))
                          .Select(l => l.Substring(5).TrimEnd('\r')).ToArray();
        }

        [Fact]
        public void YFaintsAndBLaughsTheMenuAvatarOnlyWhileItRunsThenItRunsAgain()
        {
            // Y faints it; Y and B during the two second faint do nothing; once it runs again B
            // makes it laugh, and after the laugh it runs.
            AvaBashGame game = GameRun.Play("10\nY\n\n60\nY\nB\n\n200\nB\n\n200\n");

            Assert.Equal(new[] { "singleShot", "fart" }, Cues().Where(c => c == "singleShot" || c == "fart"));
            Assert.Equal(AnimationType.Run, game.Screens().RunningDude.CurrentType);
            Assert.IsType<MenuScreen>(game.Top());
        }

        [Fact]
        public void TheScoreTableAddsPlacesAcrossRoundsSortsHighestFirstAndEqualHeightsSharePlaces()
        {
            // Round 1: Ann, Bob and Cat waggle in step. Ann, first in pad order, reaches the top
            // and stops the others one step below it, level with each other: Ann 1, Bob 2, Cat 2,
            // the computer player 3.
            string round1 = string.Format(ToWaggle, "A 2:A 3:A", "Start") + Waggle(new[] { 1, 2, 3 }) + "A\n120\n";
            // Round 2: the newcomer Dan joins too. Ann waggles to the top, Bob and Cat waggle in
            // step but stop half way, Dan stays put: Ann 1, Bob 2, Cat 2, Dan 3.
            string round2 = string.Format(ToWaggle, "A 2:A 3:A 4:A", "Start") + Waggle(new[] { 1 }, 2, 3);

            AvaBashGame game = GameRun.Play(round1 + round2, "Ann,Bob,Cat,Dan");

            PlayerScoreTable table = game.Screens().PlayerScores;
            // First, second, third and fourth places, then the place in the last round.
            int[] Counts(string player)
            {
                PlayerScore s = table.Single(e => e.Player == player);
                return new[] { s.FirstPlaces, s.SecondPlaces, s.ThirdPlaces, s.FourthPlaces, s.CurrentPlace };
            }
            Assert.Equal(new[] { 2, 0, 0, 0, 1 }, Counts("Ann"));
            Assert.Equal(new[] { 0, 2, 0, 0, 2 }, Counts("Bob"));
            Assert.Equal(new[] { 0, 2, 0, 0, 2 }, Counts("Cat"));
            Assert.Equal(new[] { 0, 0, 1, 0, 3 }, Counts("Dan"));
            Assert.Equal(5, table.Count);
            Assert.Equal(1, table.Single(s => s.PlayerType == PlayerScore.PlayerTypes.AI).ThirdPlaces);

            List<PlayerScore> sorted = new List<PlayerScore>(table);
            sorted.Sort();
            Assert.Equal(table.Select(s => s.Score).OrderByDescending(s => s), sorted.Select(s => s.Score));
        }
    }
}
