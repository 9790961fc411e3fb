using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

// The game and its stand-in keep static state (pads, signed-in gamers, music, the console), so
// the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AvaBash.Tests
{
    /// <summary>
    /// Runs the game as Program does, feeding pad input lines and keeping what it prints.
    /// </summary>
    static class GameRun
    {
        public static string Output;

        /// <summary>
        /// "Press # to Continue" on its message box, drawn a character at a time with # as the A
        /// button, as the game screens show it at the end of a round.
        /// </summary>
        public const string PressToContinue = "<Assets\\textures\\messageBox> | P | r | e | s x2 |   | <Assets\\buttons\\smallA> |   | t | o |   | C | o | n | t | i | n | u | e";

        /// <summary>
        /// The frame number of a printed screen line.
        /// </summary>
        public static int FrameOf(string line)
        {
            return int.Parse(line.Substring(6, line.IndexOf(':') - 6));
        }

        /// <summary>
        /// Starts the game with the gamers signed in (null: the stand-in's default), plays the
        /// input lines and returns the game once the input has ended or the game exited.
        /// </summary>
        public static AvaBashGame Play(string input, string signedInGamers = null, bool bought = false)
        {
            return Play((game, printed) => new StringReader(input), signedInGamers, bought);
        }

        /// <summary>
        /// As Play, with input from a reader made for the game and the text it has printed so far,
        /// so that the input can react to what the game shows.
        /// </summary>
        public static AvaBashGame Play(Func<AvaBashGame, StringBuilder, TextReader> input, string signedInGamers = null, bool bought = false)
        {
            TextWriter oldOut = Console.Out;
            TextReader oldIn = Console.In;
            StringWriter output = new StringWriter();
            Environment.SetEnvironmentVariable("SIGNED_IN_GAMERS", signedInGamers);
            Guide.SimulateTrialMode = !bought;
            Console.SetOut(TextWriter.Synchronized(output));
            AvaBashGame game = new AvaBashGame();
            Console.SetIn(input(game, output.GetStringBuilder()));
            try
            {
                game.Run();
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
                Guide.SimulateTrialMode = true;
                Output = output.ToString();
            }
            return game;
        }

        public static ScreenManager Screens(this AvaBashGame game)
        {
            return game.Components.OfType<ScreenManager>().Single();
        }

        public static GameScreen Top(this AvaBashGame game)
        {
            return game.Screens().GetScreens().Last();
        }

        /// <summary>
        /// The screen lines printed, without their frame numbers.
        /// </summary>
        public static string[] ScreenLines()
        {
            return Output.Split('\n').Where(l => l.StartsWith("frame "))
                         .Select(l => l.Substring(l.IndexOf(": ") + 2).TrimEnd('\r')).ToArray();
        }
    }
}
