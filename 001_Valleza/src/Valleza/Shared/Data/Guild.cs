using System;
using System.Collections.Generic;

namespace Valleza.Shared.Data
{
    /// <summary>
    /// A guild as the server keeps it: its members and the research in each of its buildings,
    /// keyed by level name.
    /// </summary>
    public class Guild
    {
        /// <summary>
        /// Guild score needed for each guild level.
        /// </summary>
        public const int ScorePerLevel = 1000;

        public static DateTime SeasonStartDate { get; set; }
        public static int SeasonLengthMinutes { get; set; }

        public string GuildID { get; set; }
        public string Name { get; set; }
        public int LostScore { get; set; }
        public List<GuildMember> Members { get; set; }
        public Dictionary<string, Level> Levels { get; set; }

        /// <summary>
        /// The season running now, numbered from the season start the server gave; "0" while no
        /// season length is known.
        /// </summary>
        public static string GetSeasonID()
        {
            if (SeasonLengthMinutes <= 0)
                return "0";
            return ((long)Math.Floor((DateTime.UtcNow - SeasonStartDate).TotalMinutes / SeasonLengthMinutes)).ToString();
        }

        public static int ScoreToLevel(int score)
        {
            return Math.Max(0, score) / ScorePerLevel + 1;
        }

        /// <summary>
        /// A guild building: the research the guild works on there and the potion running now.
        /// </summary>
        public class Level
        {
            public string ActiveUpgrade { get; set; }
            public DateTime ActiveUpgradeExpiration { get; set; }
            public List<Upgrade> Upgrades { get; set; }
        }

        /// <summary>
        /// A research and what has been given to it so far, by resource or recipe name.
        /// </summary>
        public class Upgrade
        {
            public string Name { get; set; }
            public Dictionary<string, int> UpgradeProgress { get; set; }
        }
    }
}
