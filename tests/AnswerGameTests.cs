using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace AvaBash.Tests
{
    /// <summary>
    /// The answer games (Quick Fingers, Relaxed, Simon Said), played from the main menu by a
    /// player on pad 1 who reacts to what the game prints.
    /// </summary>
    public class AnswerGameTests
    {
        const float StartY = -2.5133057f;

        static readonly string[] CorrectSounds = { "chime", "boing", "twotone", "fart" };

        [Fact]
        public void QuickFingersIsWonByPressingTheShownButtonFirst()
        {
            AvaBashGame game = PlayRound("Quick Fingers", true, (shown, printed) => Type(shown));

            AssertWonAndBackOnTheMenu(game, "quickFingers");
            // The first right answer closes the prompt, so the computer players never climbed and
            // share second place.
            Assert.All(game.Screens().PlayerScores.Where(s => s.PlayerType == PlayerScore.PlayerTypes.AI),
                       s => Assert.Equal((StartY, 2), (s.Score, s.CurrentPlace)));
        }

        [Fact]
        public void RelaxedIsWonByRepeatingTheSixShownButtons()
        {
            AvaBashGame game = PlayRound("Relaxed", true, (shown, printed) => Type(shown));

            AssertWonAndBackOnTheMenu(game, "relaxed");
            // Everyone answers each prompt, so the computer players climbed as well.
            Assert.Contains(game.Screens().PlayerScores, s => s.PlayerType == PlayerScore.PlayerTypes.AI && s.Score > StartY);
        }

        [Fact]
        public void SimonSaidIsWonInTheTrialByRepeatingTheFourShownButtonsFirst()
        {
            AvaBashGame game = PlayRound("Simon Said", false, (shown, printed) => Type(shown));

            AssertWonAndBackOnTheMenu(game, "simonSaid");
            Assert.All(game.Screens().PlayerScores.Where(s => s.PlayerType == PlayerScore.PlayerTypes.AI),
                       s => Assert.Equal((StartY, 2), (s.Score, s.CurrentPlace)));
        }

        [Fact]
        public void PlayersLevelAtTheEndOfRelaxedSharePlaces()
        {
            // Ann and Cat press a wrong first button on every prompt, so they stay level at the
            // start.
            AvaBashGame game = PlayRound("Relaxed", true,
                (shown, printed) => Type(shown).Select((l, i) => i > 0 ? l : l + (l == "A" ? " 2:B 3:B" : " 2:A 3:A")),
                "Player One,Ann,Cat", "A 2:A 3:A");

            PlayerScoreTable scores = game.Screens().PlayerScores;
            Assert.Equal(StartY, scores.Single(s => s.Player == "Ann").Score);
            Assert.Equal(StartY, scores.Single(s => s.Player == "Cat").Score);
            Assert.All(scores, s => Assert.Equal(1 + scores.Where(o => o.Score > s.Score).Select(o => o.Score).Distinct().Count(), s.CurrentPlace));
            Assert.Equal(1, scores.Single(s => s.Player == "Player One").CurrentPlace);
        }

        /// <summary>
        /// From the start of play pad 1's gamer has no avatar, as after signing out and in again:
        /// the game passes them over, the computer players finish the round and pad 1's pedestal
        /// still gets its place.
        /// </summary>
        [Theory]
        [InlineData("Waggle")]
        [InlineData("Quick Fingers")]
        [InlineData("Relaxed")]
        [InlineData("Simon Said")]
        public void APlayerWhoseAvatarIsGoneIsPassedOverAndTheRoundEnds(string entry)
        {
            AvaBashGame game = PlayRound(entry, true, (shown, printed) =>
            {
                SignedInGamer.SignedInGamers[PlayerIndex.One].Tag = null;
                return new string[0];
            });

            PlayerScore human = game.Screens().PlayerScores.Single(s => s.Player == "Player One");
            Assert.Equal(StartY, human.Score);
            Assert.True(human.CurrentPlace > 1);
            Assert.Contains(GameRun.ScreenLines(), l => l.Contains(GameRun.PressToContinue));
            Assert.IsType<MenuScreen>(game.Top());
        }

        /// <summary>
        /// A wrong first press marks the player with a cross and locks them out of the prompt: the
        /// right button pressed after it does not count, the pedestal stays down, and the prompt
        /// stays open for the others.
        /// </summary>
        [Theory]
        [InlineData("Quick Fingers")]
        [InlineData("Relaxed")]
        [InlineData("Simon Said")]
        public void AWrongPressIsACrossAndLocksThePlayerOut(string entry)
        {
            bool answered = false;
            AvaBashGame game = PlayRound(entry, true, (shown, printed) =>
            {
                if (answered)
                {
                    return null;
                }
                if (shown.Length == 0)
                {
                    return new string[0];
                }
                answered = true;
                string right = shown[0];
                string wrong = right == "A" ? "B" : "A";
                return new[] { wrong, "", right, "" };
            });

            AvatarDude player = (AvatarDude)SignedInGamer.SignedInGamers[PlayerIndex.One].Tag;
            Assert.True(answered);
            Assert.Equal(Statuses.Cross, player.Status);
            Assert.True(player.AnswerLockedIn);
            Assert.Equal(StartY, game.Screens().Pedestal1.Position.Y);
            string afterPrompt = GameRun.Output.Substring(GameRun.Output.LastIndexOf("cue: suspense"));
            Assert.DoesNotContain(CorrectSounds, s => afterPrompt.Contains("cue: " + s));
            Assert.NotEmpty(Shown(GameRun.ScreenLines().Last()));
        }

        /// <summary>
        /// The D-pad picks the sound the next right answer plays; each game maps it in its own code.
        /// The computer players answer here (a prompt may pass with no right answer), and in Relaxed
        /// the human locks in with any six presses each prompt so that the prompt can end.
        /// </summary>
        [Theory]
        [InlineData("Quick Fingers", "boing twotone fart chime")]
        [InlineData("Relaxed", "fart boing twotone chime")]
        [InlineData("Simon Said", "boing twotone fart chime")]
        public void TheDPadChangesTheCorrectAnswerSound(string entry, string expected)
        {
            string[] dPad = { "DPadDown", "DPadLeft", "DPadRight", "DPadUp" };
            List<string> heard = new List<string>();
            bool listening = false;
            PlayRound(entry, true, (shown, printed) =>
            {
                string sound = CorrectSounds.FirstOrDefault(s => printed.Contains("cue: " + s + Environment.NewLine));
                if (listening && sound != null)
                {
                    heard.Add(sound);
                    listening = false;
                }
                if (heard.Count == dPad.Length)
                {
                    return null;
                }
                List<string> lines = new List<string>();
                if (shown.Length > 0 && !listening)
                {
                    lines.AddRange(new[] { dPad[heard.Count], "" });
                    listening = true;
                }
                if (shown.Length > 0 && entry == "Relaxed")
                {
                    lines.AddRange(Type(Enumerable.Repeat("A", 6).ToArray()));
                }
                return lines;
            });

            Assert.Equal(expected.Split(' '), heard);
        }

        /// <summary>
        /// The game's scoring explanation was shown and the countdown ran; the round ended with the
        /// fanfare, then the applause; "Press # to Continue" came five seconds after the applause;
        /// pad 1's player won; A went back to the main menu.
        /// </summary>
        static void AssertWonAndBackOnTheMenu(AvaBashGame game, string explanation)
        {
            Assert.Contains(GameRun.ScreenLines(), l => l.StartsWith("<Assets\\backgrounds\\" + explanation + "> |  | <Assets\\buttons\\smallA> | Continue"));
            string[] counts = { "5", "4", "3", "2", "1", "GO!" };
            Assert.Equal(counts, GameRun.ScreenLines().Select(l => l.Split(" | ")[0]).Where(counts.Contains).Distinct());

            string[] lines = GameRun.Output.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            int fanfare = Array.IndexOf(lines, "cue: fanfare");
            int applause = Array.IndexOf(lines, "cue: applause");
            int shownContinue = Array.FindIndex(lines, l => l.StartsWith("frame ") && l.Contains(GameRun.PressToContinue));
            Assert.InRange(fanfare, 0, applause - 1);
            Assert.InRange(shownContinue, applause + 1, lines.Length);
            // The winning frame is the last screen printed before the fanfare, which plays for 300
            // frames (five seconds) from the next frame; the applause follows, and the message shows
            // on its 300th frame.
            Assert.Equal(600, GameRun.FrameOf(lines[shownContinue]) - GameRun.FrameOf(lines.Take(fanfare).Last(l => l.StartsWith("frame "))));

            PlayerScore winner = game.Screens().PlayerScores.Single(s => s.CurrentPlace == 1);
            Assert.Equal("Player One", winner.Player);
            Assert.Equal(1, winner.FirstPlaces);
            Assert.IsType<MenuScreen>(game.Top());
            Assert.Contains("Main Menu | <Assets\\textures\\selected> | Play", GameRun.ScreenLines().Last());
        }

        #region Playing a round

        /// <summary>
        /// What the player types during play: given the buttons of a prompt that has just appeared
        /// (empty on other frames) and the text printed since the last frame, the input lines to
        /// type next; null ends the input.
        /// </summary>
        delegate IEnumerable<string> Answer(string[] shown, string printed);

        /// <summary>
        /// Plays the game behind a Play menu entry as Program runs it, with Player One on pad 1 (and
        /// any other signedInGamers, who join on the join line's pads): opens the Play menu, picks
        /// the entry, joins, starts, continues past the scoring explanation, answers the prompts
        /// with answer, presses A on "Press # to Continue" and ends once the main menu is back (or
        /// after a long time, so that a hang fails).
        /// </summary>
        static AvaBashGame PlayRound(string entry, bool bought, Answer answer, string signedInGamers = null, string join = "A")
        {
            return GameRun.Play((game, printed) => new Player(printed, entry, answer, join), signedInGamers, bought);
        }

        /// <summary>
        /// Input lines that press each button in turn, releasing it in between.
        /// </summary>
        static IEnumerable<string> Type(string[] buttons)
        {
            return buttons.SelectMany(b => new[] { b, "" });
        }

        /// <summary>
        /// The buttons of a prompt drawn on a screen line, in order, e.g. "X", "LeftShoulder"; an
        /// icon drawn N times in a row prints once with " xN".
        /// </summary>
        static string[] Shown(string screenLine)
        {
            string[] items = screenLine.Split(" | ");
            int dPad = Array.IndexOf(items, "<Assets\\buttons\\smallDPad>");
            return items.Take(Math.Max(dPad, 0))
                        .Where(i => i.StartsWith("<Assets\\buttons\\small"))
                        .Select(i => i.Split(" x"))
                        .SelectMany(i => Enumerable.Repeat(Icons[i[0].Substring(21, i[0].Length - 22)], i.Length > 1 ? int.Parse(i[1]) : 1)).ToArray();
        }

        static readonly Dictionary<string, string> Icons = new Dictionary<string, string>
        {
            { "A", "A" }, { "B", "B" }, { "X", "X" }, { "Y", "Y" },
            { "LB", "LeftShoulder" }, { "RB", "RightShoulder" },
        };

        /// <summary>
        /// Pad input that reacts to the game: before each frame it reads what the game has printed
        /// since the last frame and gives the input line for the next one.
        /// </summary>
        sealed class Player : TextReader
        {
            const int MaxFrames = 20000;

            readonly StringBuilder printed;
            readonly string entry;
            readonly Answer answer;
            readonly string join;
            readonly Queue<string> typing = new Queue<string>();
            int read;
            int frames;
            string screen = "";
            string unseen = "";
            bool newScreen;
            bool promptShown;
            bool playing;
            bool played;
            bool ended;

            public Player(StringBuilder printed, string entry, Answer answer, string join)
            {
                this.printed = printed;
                this.entry = entry;
                this.answer = answer;
                this.join = join;
            }

            public override string ReadLine()
            {
                string fresh = printed.ToString(read, printed.Length - read);
                read = printed.Length;
                unseen += fresh;
                foreach (string line in fresh.Split('\n').Where(l => l.StartsWith("frame ")))
                {
                    screen = line.Substring(line.IndexOf(": ") + 2).TrimEnd('\r');
                    newScreen = true;
                }

                if (ended || ++frames > MaxFrames)
                {
                    return null;
                }
                if (typing.Count > 0)
                {
                    return typing.Dequeue();
                }

                IEnumerable<string> lines = Decide(unseen);
                newScreen = false;
                unseen = "";
                if (lines == null)
                {
                    ended = true;
                    return null;
                }
                foreach (string line in lines)
                {
                    typing.Enqueue(line);
                }
                return typing.Count > 0 ? typing.Dequeue() : "";
            }

            /// <summary>
            /// Menus, joining and the end of the round are answered once per new screen line; during
            /// play a prompt is passed on once, when it appears.
            /// </summary>
            IEnumerable<string> Decide(string fresh)
            {
                if (playing)
                {
                    if (!screen.Contains(GameRun.PressToContinue))
                    {
                        string[] shown = new string[0];
                        if (newScreen)
                        {
                            shown = promptShown ? shown : Shown(screen);
                            promptShown = Shown(screen).Length > 0;
                        }
                        return answer(shown, fresh);
                    }
                    playing = false;
                    played = true;
                    return new[] { "A", "" };
                }
                if (!newScreen)
                {
                    return new string[0];
                }

                if (screen.Contains("Main Menu | "))
                {
                    return played ? null : new[] { "A", "" };
                }
                if (screen.Contains("Play Menu | "))
                {
                    return new[] { Selected() == entry ? "A" : "DPadDown", "" };
                }
                if (screen.Contains("Pad 1: Player One, press A to join"))
                {
                    return new[] { join, "" };
                }
                if (screen.Contains("Pad 1: Player One has joined") && !screen.Contains("Loading"))
                {
                    return new[] { "Start", "" };
                }
                if (screen.Contains("<Assets\\buttons\\smallA> | Continue"))
                {
                    playing = true;
                    return new[] { "A", "" };
                }
                return new string[0];
            }

            string Selected()
            {
                string[] items = screen.Split(" | ");
                int i = Array.IndexOf(items, "<Assets\\textures\\selected>");
                return i >= 0 && i + 1 < items.Length ? items[i + 1] : null;
            }
        }

        #endregion
    }
}
