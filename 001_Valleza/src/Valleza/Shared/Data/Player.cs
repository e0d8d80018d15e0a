using System.Collections.Generic;

namespace Valleza.Shared.Data
{
    /// <summary>
    /// The player's state as the server keeps it.
    /// </summary>
    public class Player
    {
        public string PlayerName { get; set; }
        public Dictionary<string, Level> Levels { get; set; }
        public List<NamedFVPAttack> NewAttacks { get; set; }
        public List<NamedFVPAttack> RecentAttacks { get; set; }
        public List<HumanOpponent> Opponents { get; set; }
        public GuildReward PendingGuildReward { get; set; }
        public string PendingGuildRequestID { get; set; }
        public string PendingGuildName { get; set; }

        /// <summary>
        /// A campaign level as the player holds it.
        /// </summary>
        public class Level
        {
            public LevelState State { get; set; }
            public HumanOpponent OccupyingOpponent { get; set; }

            public bool IsOccupied()
            {
                return State == LevelState.Occupied;
            }
        }

        /// <summary>
        /// A hero card the player owns, and where it stands on a battleground.
        /// </summary>
        public class Card
        {
            public int XP { get; set; }
            public string BattlegroundDeployment { get; set; }
            public float BattlegroundX { get; set; }
            public float BattlegroundZ { get; set; }
            public int GamesUntilRally { get; set; }

            /// <summary>
            /// What the cards rallying to a raid add: each a tenth more medals and resources, and,
            /// for one chance in three a card on the roll the seed gives, the recipe stolen once more.
            /// </summary>
            public static void GetRallyBonuses(int numRallyCards, int seed, int medals, string stealRecipe, int resources, out int estimatedMedals, out FRecipe bonusRecipe, out int estimatedResources)
            {
                estimatedMedals = medals + medals * numRallyCards / 10;
                estimatedResources = resources + resources * numRallyCards / 10;
                bonusRecipe = null;
                if (!string.IsNullOrEmpty(stealRecipe) && new System.Random(seed).Next(3) < numRallyCards)
                {
                    bonusRecipe = new FRecipe(stealRecipe, FRecipe.RecipeRarity.Common);
                }
            }
        }
    }
}
