/*
 * Checks the high-score lists and the 3D particle system against the results the game depends on.
 * The score tests build scores with BuildHighScore and feed them in with AddScore, or through
 * ReceivedScores followed by AggregateScores. They then read LocalScores, AggregatedScores or
 * GetHighscores. Two tests save and load through a storage container whose folder WithContainer
 * creates and later deletes. The particle test releases a burst, steps Update in quarter-second
 * GameTimes, and checks motion and lifetimes.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace AvaBash.Tests
{
    public class HighscoreTests
    {
        /// <summary>
        /// A device from the stand-in's Guide storage selector, as the game would get it.
        /// </summary>
        static StorageDevice SelectDevice()
        {
            // With a null callback and null state, EndShowStorageDeviceSelector waits on the
            // result, so the device comes back synchronously.
            IAsyncResult result = Guide.BeginShowStorageDeviceSelector(null, null);
            return Guide.EndShowStorageDeviceSelector(result);
        }

        /// <summary>
        /// Runs the body with a container title of its own, deleting the container folder after.
        /// </summary>
        static void WithContainer(Action<StorageDevice, string> body)
        {
            StorageDevice device = SelectDevice();
            // A fresh GUID in the title gives each test its own container, so tests never read
            // each other's score files.
            string title = "AvaBash tests " + Guid.NewGuid();
            string path;
            // The container is opened only to learn its folder. It is disposed before the body
            // runs because the body opens the same title again through Save or Load.
            using (StorageContainer container = device.OpenContainer(title))
            {
                path = container.Path;
            }
            try
            {
                body(device, title);
            }
            finally
            {
                // The recursive delete runs even when the body throws, so the score files the body
                // wrote are removed either way.
                Directory.Delete(path, true);
            }
        }

        [Fact]
        public void SavedScoresLoadBackIntoAFreshListRankedWithEveryField()
        {
            WithContainer((device, title) =>
            {
                HighscoreLists saved = new HighscoreLists();
                // The message holds a tab and a newline, the characters that split fields and
                // lines in the saved text, so this checks that they survive the round trip. The
                // arguments 500, 120 and 30 come back as a Score of 350 below, so the stored score
                // is derived and is not simply the first argument.
                Highscore low = saved.BuildHighScore("Player One", 500, 120, 30, "Gold\tRush\n100%", "Gold Rush");
                Highscore high = saved.BuildHighScore("Ann, the 2nd", 900, 0, 0, "", "Waggle");
                // IsLocal is set after building and before adding. The loop below expects this
                // score in the local ranking too, still with IsLocal false after loading.
                high.IsLocal = false;
                saved.AddScore(low);
                saved.AddScore(high);
                Assert.True(saved.Save(device, title));

                // A second instance shows that the data comes from the files and not from memory.
                HighscoreLists loaded = new HighscoreLists();
                Assert.True(loaded.Load(device, title));

                // The arrays are one slot longer than the number of scores. The getters return how
                // many slots they filled and leave the rest null.
                Highscore[] ranking = new Highscore[3];
                Highscore[] localRanking = new Highscore[3];
                Assert.Equal(2, loaded.GetHighscores(ranking));
                Assert.Equal(2, loaded.GetLocalHighscores(localRanking));
                Assert.Null(ranking[2]);
                Assert.Null(localRanking[2]);
                foreach (Highscore[] list in new[] { ranking, localRanking })
                {
                    // Both lists must rank high before low, with every field equal, including When
                    // to the tick.
                    Assert.Equal(new Highscore[] { high, low }.Select(Fields), list.Take(2).Select(Fields));
                }
                Assert.Equal(350, ranking[1].Score);
            });
        }

        static string Fields(Highscore s)
        {
            // Joins every field the saved line carries, so a single comparison covers the whole
            // record.
            return string.Join("|", s.Gamer, s.IsLocal, s.Score, s.Message, s.ScoreType, s.When.Ticks);
        }

        [Fact]
        public void EachGamerIsHeldOnceWithTheirHighestScore()
        {
            HighscoreLists lists = new HighscoreLists();
            lists.AddScore(lists.BuildHighScore("Ann", 300, 0, 0, "first", "Simple"));
            lists.AddScore(lists.BuildHighScore("Bob", 100, 0, 0, "bob", "Simple"));
            lists.AddScore(lists.BuildHighScore("Ann", 200, 0, 0, "lower", "Simple"));
            // A tie does not replace an entry: Ann keeps her first 300 along with its message.
            lists.AddScore(lists.BuildHighScore("Ann", 300, 0, 0, "tie", "Simple"));

            Assert.Equal(new[] { "Ann:300:first", "Bob:100:bob" }, lists.LocalScores.Select(s => s.Gamer + ":" + s.Score + ":" + s.Message));
            Assert.Equal(new[] { "Ann:300:first", "Bob:100:bob" }, lists.AggregatedScores.Select(s => s.Gamer + ":" + s.Score + ":" + s.Message));

            // A higher score from a known gamer replaces that gamer's entry and reorders both
            // lists.
            lists.AddScore(lists.BuildHighScore("Bob", 400, 0, 0, "higher", "Relaxed"));
            Assert.Equal(new[] { "Bob:400:higher", "Ann:300:first" }, lists.LocalScores.Select(s => s.Gamer + ":" + s.Score + ":" + s.Message));
            Assert.Equal(new[] { "Bob:400:higher", "Ann:300:first" }, lists.AggregatedScores.Select(s => s.Gamer + ":" + s.Score + ":" + s.Message));

            // Received scores merge the same way: a higher one raises the gamer's score, a lower
            // one changes nothing, a new gamer is added, in rank order.
            lists.ReceivedScores.Add(new Highscore { Gamer = "Ann", Score = 500 });
            lists.ReceivedScores.Add(new Highscore { Gamer = "Bob", Score = 50 });
            lists.ReceivedScores.Add(new Highscore { Gamer = "Cid", Score = 450 });
            lists.AggregateScores();
            Assert.Equal(new[] { "Ann:500", "Cid:450", "Bob:400" }, lists.AggregatedScores.Select(s => s.Gamer + ":" + s.Score));
        }

        [Fact]
        public void EmptyGamersAreDropped()
        {
            HighscoreLists lists = new HighscoreLists();
            lists.AddScore(lists.BuildHighScore("Ann", 10, 0, 0, "", "Simple"));
            // Empty and null gamers both go through AddScore. Neither may reach the aggregated
            // list, and no empty gamer may reach the local list.
            lists.AddScore(lists.BuildHighScore("", 999, 0, 0, "", "Simple"));
            lists.AddScore(lists.BuildHighScore(null, 998, 0, 0, "", "Simple"));
            lists.ReceivedScores.Add(new Highscore { Gamer = "", Score = 997 });
            lists.ReceivedScores.Add(new Highscore { Gamer = "", Score = 996 });
            lists.AggregateScores();

            Assert.Equal(new[] { "Ann" }, lists.AggregatedScores.Select(s => s.Gamer));
            Assert.DoesNotContain(lists.LocalScores, s => s.Gamer == "");
        }

        [Fact]
        public void TheListsKeepOnlyTheHighest250Scores()
        {
            HighscoreLists lists = new HighscoreLists();
            // There are 260 distinct gamers scoring 1 to 260, so no merging happens and only the
            // cap trims the lists.
            for (int score = 1; score <= 260; score++)
            {
                lists.AddScore(lists.BuildHighScore("Gamer " + score, score, 0, 0, "", "Simple"));
            }

            Assert.Equal(250, lists.LocalScores.Count);
            Assert.Equal(250, lists.AggregatedScores.Count);
            // Range(11, 250) reversed runs from 260 down to 11. The ten lowest scores, 1 to 10,
            // were dropped and the rest sit in descending order.
            Assert.Equal(Enumerable.Range(11, 250).Reverse(), lists.LocalScores.Select(s => s.Score));
            Assert.Equal(Enumerable.Range(11, 250).Reverse(), lists.AggregatedScores.Select(s => s.Score));

            Highscore[] top = new Highscore[10];
            // With a 10-slot array, GetHighscores fills every slot with the top ten, 260 down to
            // 251.
            Assert.Equal(10, lists.GetHighscores(top));
            Assert.Equal(Enumerable.Range(251, 10).Reverse(), top.Select(s => s.Score));
        }

        [Fact]
        public void CalculatePercentOfGoodAndMalformedStats()
        {
            HighscoreLists lists = new HighscoreLists();

            // The result is the first number over the sum of both: 3 out of 3+1 is 75.
            Assert.Equal(75, lists.CalculatePercent("3,1"));
            // 2 out of 3 is 66.67, which is truncated to 66 rather than rounded.
            Assert.Equal(66, lists.CalculatePercent("2,1"));
            // Anything other than exactly two parts, a null string or a zero total yields 0. A
            // non-numeric part still throws FormatException.
            Assert.Equal(0, lists.CalculatePercent("1,2,3"));
            Assert.Equal(0, lists.CalculatePercent("5"));
            Assert.Equal(0, lists.CalculatePercent(null));
            Assert.Equal(0, lists.CalculatePercent("0,0"));
            Assert.Throws<FormatException>(() => lists.CalculatePercent("a,1"));
        }

        [Fact]
        public void LinesThatDoNotDecodeAreSkippedByLoad()
        {
            // Each line fails in a different way: no tabs at all, a non-numeric score, a flag that
            // is not a boolean word, and five fields instead of six.
            foreach (string bad in new[] { "not a score", "Ann\tTrue\tlots\t\tSimple\t0", "Ann\tyes\t5\t\tSimple\t0", "Ann\tTrue\t5\t\tSimple" })
            {
                Highscore hs = new Highscore();
                hs.Decode(bad);
                // A line that fails to decode leaves Gamer unset.
                Assert.Null(hs.Gamer);
            }

            WithContainer((device, title) =>
            {
                HighscoreLists lists = new HighscoreLists();
                Highscore ann = lists.BuildHighScore("Ann", 20, 0, 0, "", "Simple");
                Highscore bob = lists.BuildHighScore("Bob", 10, 0, 0, "", "Simple");
                string path;
                using (StorageContainer container = device.OpenContainer(title))
                {
                    path = container.Path;
                }
                // Good lines surround a garbage line, a line with a bad field, and trailing blank
                // lines. Both files receive the same text.
                string lines = ann.Encode() + "\nnot a score\nAnn\tTrue\tlots\t\tSimple\t0\n" + bob.Encode() + "\n\n";
                File.WriteAllText(Path.Combine(path, "local scores.dat"), lines);
                File.WriteAllText(Path.Combine(path, "remote scores.dat"), lines);

                Assert.True(lists.Load(device, title));

                // Only the two good lines load. The duplicates across the two files collapse to
                // one entry per gamer.
                Assert.Equal(new[] { "Ann:20", "Bob:10" }, lists.LocalScores.Select(s => s.Gamer + ":" + s.Score));
                Assert.Equal(new[] { "Ann:20", "Bob:10" }, lists.AggregatedScores.Select(s => s.Gamer + ":" + s.Score));
            });
        }
    }

    public class ParticleTests
    {
        [Fact]
        public void ReleasedParticlesRiseFallAndAreGoneAfterTheirLife()
        {
            Particles3D particles = new Particles3D();
            Vector3 start = new Vector3(1, 2, 3);
            particles.ReleaseParticles(20, start, null);
            // Uses XNA's four-argument GameTime, with elapsed real time and elapsed game time both
            // 0.25 s.
            GameTime quarterSecond = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.25), TimeSpan.Zero, TimeSpan.FromSeconds(0.25));

            Assert.Equal(20, particles.Models.Count);
            Assert.All(particles.Models, m => Assert.True(m.Velocity.Y > 0));
            // Life is a whole number of seconds, either 1 or 2, and longLived counts the particles
            // with 2.
            Assert.All(particles.Models, m => Assert.Contains(m.Life, new[] { 1f, 2f }));
            int longLived = particles.Models.Count(m => m.Life == 2);
            float[] velocityY = particles.Models.Select(m => m.Velocity.Y).ToArray();

            particles.Update(quarterSecond);
            Assert.All(particles.Models, m => Assert.True(m.Position.Y > start.Y));
            // Each Update lowers Velocity.Y by 0.981 times the elapsed 0.25 s.
            Assert.Equal(velocityY.Select(y => y - 0.981f * 0.25f), particles.Models.Select(m => m.Velocity.Y));

            particles.Update(quarterSecond);
            particles.Update(quarterSecond);
            Assert.Equal(20, particles.Models.Count);
            // After three updates, or 0.75 s, all 20 particles are alive. The fourth update
            // reaches 1 s and removes the particles with a Life of 1.
            particles.Update(quarterSecond);
            Assert.Equal(longLived, particles.Models.Count);
            // Four more updates bring the total to 2 s, past every particle's Life.
            for (int i = 0; i < 4; i++)
            {
                particles.Update(quarterSecond);
            }
            Assert.Empty(particles.Models);
        }
    }
}
