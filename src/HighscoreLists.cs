/*
 * Keeps three in-memory high score tables: local scores, received scores, and an aggregate that
 * merges them. It stores the local and aggregate tables in a storage container. AddScore upserts a
 * new result by gamer into both the local and aggregate lists, and AggregateScores merges the
 * received list into the aggregate. Both finish with a sort that drops blank gamer names, orders
 * by descending Score and trims to MAXSCORES. Save writes each table as one encoded line per entry
 * plus a closing blank line, which Load treats as the end of data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework.Storage;
using System.Diagnostics;

namespace AvaBash
{
    /// <summary>
    /// Holds the highscore values.
    /// </summary>
    public class HighscoreLists
    {
        /// <summary>
        /// Cap on entries kept in each of the local and aggregate lists; the sort methods delete
        /// everything past index MAXSCORES - 1, i.e. 249.
        /// </summary>
        static int MAXSCORES = 250;

        /// <summary>
        /// Filled outside this class; AggregateScores reads it into AggregatedScores but does not
        /// empty it.
        /// </summary>
        public List<Highscore> ReceivedScores = new List<Highscore>();

        // comprehensive list of received scores by all sessions
        public List<Highscore> AggregatedScores = new List<Highscore>();

        /// <summary>
        /// AddScore keeps one entry per gamer here, but Load appends file entries without that
        /// check.
        /// </summary>
        public List<Highscore> LocalScores = new List<Highscore>();

        /// <summary>
        /// Resets all scores to a blank list
        /// </summary>
        public void ResetScores()
        {
            // Fresh lists are assigned rather than cleared, so a reference to an old list taken
            // earlier still sees the old entries.
            ReceivedScores = new List<Highscore>();
            AggregatedScores = new List<Highscore>();
            LocalScores = new List<Highscore>();
        }

        /// <summary>
        /// Calculates the percent based on an string of integer type of values
        /// </summary>
        /// <param name="stats"></param>
        /// <returns></returns>
        public int CalculatePercent(string stats)
        {
            // Expects two comma-separated numbers and returns the first as a whole percent of
            // their sum. For example, "3,1" gives 3 / 4 * 100 = 75. Null input, a part count other
            // than two, or a zero sum each give 0.
            int percent;
            if (stats != null)
            {
                string[] nums = stats.Split(',');
                if (nums.Length != 2)
                {
                    percent = 0;
                }
                else
                {
                    float numSucceeds = float.Parse(nums[0]);
                    float numTotal = float.Parse(nums[1]);
                    // The second value is added to the first rather than used as the divisor on
                    // its own, so "1,1" yields 50, not 100.
                    float total = numSucceeds + numTotal;

                    if (total == 0)
                    {
                        percent = 0;
                    }
                    else
                    {
                        // The int cast truncates: "2,1" gives 66.67, stored as 66.
                        percent = (int)((numSucceeds / total) * 100);
                    }
                }
            }
            else
            {
                percent = 0;
            }
            return percent;
        }

        /// <summary>
        /// Adds the new score, overriding the old one if lower
        /// </summary>
        /// <param name="newHighscore"></param>
        public void AddScore(Highscore newHighscore)
        {
            // local highscore
            bool scoreFound = false;
            // Gamers are matched by string equality and only the first match is examined. It is
            // replaced whole only when the new Score is strictly greater, so a tie keeps the older
            // entry and its When.
            for (int i = 0; i < LocalScores.Count; i++)
            {
                if (LocalScores[i].Gamer == newHighscore.Gamer)
                {
                    scoreFound = true;

                    // only store if higher tahn previous
                    if (newHighscore.Score > LocalScores[i].Score)
                    {
                        LocalScores[i] = newHighscore;
                    }

                    break;
                }
            }
            // add highscore if not found
            if (!scoreFound)
            {
                // The same Highscore instance can end up in both LocalScores and AggregatedScores,
                // since it is added to each list wherever its gamer is new.
                LocalScores.Add(newHighscore);
            }

            // aggregated highscore
            scoreFound = false;
            for (int i = 0; i < AggregatedScores.Count; i++)
            {
                if (AggregatedScores[i].Gamer == newHighscore.Gamer)
                {
                    scoreFound = true;

                    // only store if higher tahn previous
                    if (newHighscore.Score > AggregatedScores[i].Score)
                    {
                        AggregatedScores[i] = newHighscore;
                    }

                    break;
                }
            }
            // add highscore if not found
            if (!scoreFound)
            {
                AggregatedScores.Add(newHighscore);
            }

            // sort
            SortLocalScores();
            // Sorting also strips entries with an empty Gamer, so a score built with an empty name
            // is added and then removed again; each list is also trimmed to MAXSCORES.
            SortAggregatedScores();
        }

        /// <summary>
        /// Builds a Highscore object from the given values.
        /// </summary>
        /// <param name="gamer"></param>
        /// <param name="cash"></param>
        /// <param name="debt"></param>
        /// <param name="junkbonds"></param>
        /// <returns></returns>
        public Highscore BuildHighScore(string gamer, int cash, int debt, int junkbonds, string message, 
            string scoretype)
        {
            Highscore newHighscore;

            // completely replace it
            newHighscore = new Highscore();
            newHighscore.Gamer = gamer;
            // Every built score is marked local and stamped with the current local time.
            newHighscore.IsLocal = true;
            // For example, 1000 cash, 300 debt and 200 junkbonds give 500; the result can be
            // negative.
            newHighscore.Score = cash - debt - junkbonds; // calculate how much metal remains
            newHighscore.Message = message;
            newHighscore.ScoreType = scoretype;
            newHighscore.When = DateTime.Now;

            return newHighscore;
        }

        #region Save Local Scores

        /// <summary>
        /// Gets the local high scores as a string.
        /// </summary>
        /// <returns></returns>
        public string GetLocalScoreAsString()
        {
            // Each entry's Encode output gets its own trailing newline, so an empty list yields an
            // empty string. Unlike Save, null or empty encodings are not skipped here.
            string localScoreAsString = "";
            // Save local scores
            foreach (Highscore s in LocalScores)
            {
                localScoreAsString += s.Encode() + "\n";
            }
            return localScoreAsString;
        }

        #endregion

        #region Save Remote Scores

        /// <summary>
        /// Retrieves the aggregate highscore table as a string
        /// </summary>
        /// <returns></returns>
        public string GetAggregateScoreAsString()
        {
            // Same layout as GetLocalScoreAsString, taken from AggregatedScores in their current
            // sorted order.
            string aggScoreAsString = "";
            foreach (Highscore s in AggregatedScores)
            {
                aggScoreAsString += s.Encode() + "\n";
            }
            return aggScoreAsString;
        }

        #endregion

        #region Load Remote Scores

        /// <summary>
        /// Aggregates all the (remote) scores into the aggregate list from the received scores list
        /// </summary>
        public void AggregateScores()
        {
            // add all records not already present
            for (int i = 0; i < ReceivedScores.Count; i++)
            {
                // The inner scan does not stop at the first match, so if a gamer appears more than
                // once, each lower-scoring copy is replaced.
                bool found = false;
                for (int j = 0; j < AggregatedScores.Count; j++)
                {
                    // A received entry with an empty Gamer never matches, so it is appended and
                    // then removed by SortAggregatedScores; a received Score no higher than the
                    // stored one is ignored.
                    if (ReceivedScores[i].Gamer != "" && ReceivedScores[i].Gamer == AggregatedScores[j].Gamer)
                    {
                        found = true;
                        if (ReceivedScores[i].Score > AggregatedScores[j].Score)
                        {
                            // The whole entry is replaced, as in AddScore, so the entry that
                            // LocalScores shares keeps its own score.
                            AggregatedScores[j] = ReceivedScores[i];
                        }
                    }
                }
                if (!found)
                {
                    AggregatedScores.Add(ReceivedScores[i]);
                }
            }

            // Reorders after the appends and trims back to MAXSCORES.
            SortAggregatedScores();
        }

        #endregion

        public enum SortOrder
        {
            Descending, Ascending
        }

        /// <summary>
        /// Compares every pair of positions in two full nested passes and swaps any pair found out
        /// of order, sorting in place in n squared steps. For example, descending on [1, 2]: at j =
        /// 1, c = 0 finds 1 &lt; 2 and swaps, giving [2, 1].
        /// </summary>
        private void ScoreSort(ref List<Highscore> hsList, SortOrder sortOrder)
        {
            Highscore tempHold;
            for (int j = 0; j < hsList.Count; j++)
            {
                for (int c = 0; c < hsList.Count; c++)
                {
                    // swap here
                    if (sortOrder == SortOrder.Descending && hsList[c].Score < hsList[j].Score)
                    {
                        tempHold = hsList[j];
                        hsList[j] = hsList[c];
                        hsList[c] = tempHold;
                    }

                    // swap here
                    if (sortOrder == SortOrder.Ascending && hsList[c].Score > hsList[j].Score)
                    {
                        tempHold = hsList[j];
                        hsList[j] = hsList[c];
                        hsList[c] = tempHold;
                    }
                }
            }
        }

        /// <summary>
        /// Cleans, orders and caps the aggregate list; AddScore and AggregateScores call it after
        /// every change.
        /// </summary>
        public void SortAggregatedScores()
        {
            // remove null gamer entries
            for (int i = 0; i < AggregatedScores.Count; i++)
            {
                if (AggregatedScores[i].Gamer == "")
                {
                    AggregatedScores.RemoveAt(i);
                    // Step back so the entry that shifted into index i is checked too.
                    i--;
                }
                else if (AggregatedScores[i].Gamer == null)
                {
                    AggregatedScores.RemoveAt(i);
                    i--;
                }
                else if(AggregatedScores[i] == null)
                {
                    AggregatedScores.RemoveAt(i);
                    i--;
                }
            }

            ScoreSort(ref AggregatedScores, SortOrder.Descending);

            // chop off lowest scores
            if (AggregatedScores.Count > MAXSCORES)
            {
                // Deletes from the end down to index MAXSCORES, keeping the 250 highest; with 253
                // entries, indices 252, 251 and 250 go.
                for (int i = AggregatedScores.Count - 1; i > MAXSCORES - 1; i--)
                {
                    AggregatedScores.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Works like SortAggregatedScores, except only empty names are removed; local entries
        /// whose Gamer is null stay.
        /// </summary>
        public void SortLocalScores()
        {
            // remove null gamer entries
            for (int i = 0; i < LocalScores.Count; i++)
            {
                if (LocalScores[i].Gamer == "")
                {
                    LocalScores.RemoveAt(i);
                    i--;
                }
            }

            ScoreSort(ref LocalScores, SortOrder.Descending);

            // chop off lowest scores
            if (LocalScores.Count > MAXSCORES)
            {
                for (int i = LocalScores.Count - 1; i > MAXSCORES - 1; i--)
                {
                    LocalScores.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Copies references to the top aggregate entries into the caller's array, nulls any
        /// remaining slots and returns the count of real entries. A 10-slot array with 4 scores
        /// gets slots 0 to 3 filled, 4 to 9 nulled, and returns 4.
        /// </summary>
        public int GetHighscores(Highscore[] space)
        {
            int validlen = Math.Min(space.Length, AggregatedScores.Count);
            for (int i = 0; i != space.Length; ++i)
                space[i] = i < validlen ? AggregatedScores[i] : null;
            return validlen;
        }

        /// <summary>
        /// Same contract as GetHighscores, reading LocalScores.
        /// </summary>
        public int GetLocalHighscores(Highscore[] space)
        {
            int validlen = Math.Min(space.Length, LocalScores.Count);
            for (int i = 0; i != space.Length; ++i)
                space[i] = i < validlen ? LocalScores[i] : null;
            return validlen;
        }

        /// <summary>
        /// Appends decoded file entries to AggregatedScores and LocalScores without clearing,
        /// deduplicating, sorting or trimming. A second call therefore adds the same entries again.
        /// </summary>
        public bool Load(StorageDevice storage_, string titleName_)
        {
            try
            {
                using (StorageContainer container = storage_.OpenContainer(titleName_))
                {
                    string remoteScoresPath = Path.Combine(container.Path, "remote scores.dat");
                    // A missing file is skipped and still counts as success.
                    if (File.Exists(remoteScoresPath))
                    {
                        using (StreamReader remoteReader = new StreamReader(remoteScoresPath))
                        {
                            // read each line, building up a local High Score table
                            while (!remoteReader.EndOfStream)
                            {
                                string nextLine = remoteReader.ReadLine();
                                // Save ends each file with a blank line, so the first empty line
                                // stops reading and anything after it is ignored.
                                if (nextLine == "")  // end of file
                                    break;
                                Highscore hs = new Highscore();
                                hs.Decode(nextLine);

                                // Entries whose decoded Gamer is null are dropped; empty names are
                                // kept until the next sort.
                                if (hs.Gamer != null)
                                    AggregatedScores.Add(hs);
                            }
                        }
                    }

                    string localScoresPath = Path.Combine(container.Path, "local scores.dat");
                    // LOCAL
                    if (File.Exists(localScoresPath))
                    {
                        using (StreamReader localReader = new StreamReader(localScoresPath))
                        {
                            // read each line, building up a local High Score table
                            while (!localReader.EndOfStream)
                            {
                                string nextLine = localReader.ReadLine();
                                if (nextLine == "")  // end of file
                                    break;
                                Highscore hs = new Highscore();
                                hs.Decode(nextLine);

                                if (hs.Gamer != null)
                                    LocalScores.Add(hs);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // Any failure, including opening the container, is logged with a timestamp and
                // returns false. Entries read before the failure stay in the lists.
                Trace.WriteLine(String.Format("{0}: {1}", e.Message, DateTime.Now));
                return false;
            }
        }

        /// <summary>
        /// Overwrites both files in the container with the current aggregate and local lists, in
        /// list order.
        /// </summary>
        public bool Save(StorageDevice storage_, string titleName_)
        {
            try
            {
                using (StorageContainer container = storage_.OpenContainer(titleName_))
                {
                    string remoteScoreAsString = "";
                    string remoteScoresPath = Path.Combine(container.Path, "remote scores.dat");
                    // Write out the remote high score list to that file.
                    using (StreamWriter gameScoresFile = new StreamWriter(remoteScoresPath))
                    {
                        // Save remote scores after the Aggregation
                        foreach (Highscore s in AggregatedScores)
                        {
                            remoteScoreAsString = s.Encode();
                            // don't save empty strings
                            if (remoteScoreAsString != null)
                                if (remoteScoreAsString != "")
                                    gameScoresFile.WriteLine(remoteScoreAsString);
                        }
                        // Trailing blank line that Load reads as the end marker.
                        gameScoresFile.WriteLine();
                    }

                    string localScoreAsString = "";
                    string localScoresPath = Path.Combine(container.Path, "local scores.dat");
                    // Write out the local high score list to that file.
                    using (StreamWriter gameScoresFile = new StreamWriter(localScoresPath))
                    {
                        // Save local scores
                        foreach (Highscore s in LocalScores)
                        {
                            localScoreAsString = s.Encode();
                            // don't save empty strings
                            if (localScoreAsString != null)
                                if (localScoreAsString != "")
                                    gameScoresFile.WriteLine(localScoreAsString);
                        }
                        gameScoresFile.WriteLine();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // Same failure handling as Load; a file already written before the failure keeps
                // its new contents.
                Trace.WriteLine(String.Format("{0}: {1}", e.Message, DateTime.Now));
                return false;
            }
        }
    }
}
