using System.Globalization;
using System.IO;

namespace ThePrincess.Core
{
    /// <summary>
    /// The player's results on one level, kept in a plain text file of name=value lines.
    /// </summary>
    public class LevelStatistics
    {
        public bool IsAvailable;
        public bool IsComplited;

        /// <summary>
        /// Moves of the first win; none before it.
        /// </summary>
        public int? MovesSpent;

        /// <summary>
        /// Seconds of the first win; none before it.
        /// </summary>
        public float? TimeSpent;

        /// <summary>
        /// The most chests collected in one run.
        /// </summary>
        public int ChestCollected;

        public static LevelStatistics Load(string path)
        {
            var statistics = new LevelStatistics();

            if (!File.Exists(path))
            {
                return statistics;
            }

            var values = ValuesFile.Read(path);

            string value;
            int number;
            float seconds;
            statistics.IsAvailable = values.TryGetValue("IsAvailable", out value) && value == bool.TrueString;
            statistics.IsComplited = values.TryGetValue("IsComplited", out value) && value == bool.TrueString;

            if (values.TryGetValue("MovesSpent", out value) && int.TryParse(value, out number))
            {
                statistics.MovesSpent = number;
            }

            if (values.TryGetValue("TimeSpent", out value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                statistics.TimeSpent = seconds;
            }

            if (values.TryGetValue("ChestCollected", out value) && int.TryParse(value, out number))
            {
                statistics.ChestCollected = number;
            }

            return statistics;
        }

        public void Save(string path)
        {
            File.WriteAllLines(path, new[]
            {
                "IsAvailable=" + IsAvailable,
                "IsComplited=" + IsComplited,
                "MovesSpent=" + MovesSpent,
                "TimeSpent=" + (TimeSpent.HasValue ? TimeSpent.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
                "ChestCollected=" + ChestCollected,
            });
        }
    }
}
