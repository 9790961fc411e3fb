using System;
using System.Globalization;

namespace AvaBash
{
    /// <summary>
    /// One high score entry, kept one per line in the saved score files.
    /// </summary>
    public class Highscore
    {
        const char SEPARATOR = '\t';

        public string Gamer;
        public bool IsLocal;
        public int Score;
        public string Message;
        public string ScoreType;
        public DateTime When;

        /// <summary>
        /// The fields on one line, separated by tabs; the texts are escaped so that they hold no
        /// tab or line break.
        /// </summary>
        public string Encode()
        {
            return string.Join(SEPARATOR.ToString(), new string[]
            {
                Uri.EscapeDataString(Gamer ?? ""),
                IsLocal.ToString(),
                Score.ToString(CultureInfo.InvariantCulture),
                Uri.EscapeDataString(Message ?? ""),
                Uri.EscapeDataString(ScoreType ?? ""),
                When.Ticks.ToString(CultureInfo.InvariantCulture)
            });
        }

        /// <summary>
        /// Reads a line written by Encode. A line that does not decode changes nothing, so Gamer
        /// stays null.
        /// </summary>
        public void Decode(string line)
        {
            string[] fields = line.Split(SEPARATOR);
            bool isLocal;
            int score;
            long ticks;

            if (fields.Length != 6 ||
                !bool.TryParse(fields[1], out isLocal) ||
                !int.TryParse(fields[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out score) ||
                !long.TryParse(fields[5], NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks) ||
                ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
            {
                return;
            }

            Gamer = Uri.UnescapeDataString(fields[0]);
            IsLocal = isLocal;
            Score = score;
            Message = Uri.UnescapeDataString(fields[3]);
            ScoreType = Uri.UnescapeDataString(fields[4]);
            When = new DateTime(ticks);
        }
    }
}
