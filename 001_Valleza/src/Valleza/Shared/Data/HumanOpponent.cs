namespace Valleza.Shared.Data
{
    /// <summary>
    /// Another player offered as an opponent, on the campaign level named by Level.
    /// </summary>
    public class HumanOpponent
    {
        public string OpponentId { get; set; }
        public string Level { get; set; }
        public PlayerInfo Player { get; set; }
        /// <summary>
        /// The recipe a raid on the opponent wins.
        /// </summary>
        public string StealRecipe { get; set; }

        /// <summary>
        /// The opponent's building on a level, with the defenses placed on it.
        /// </summary>
        public class OpponentLevel : IBuildableContainer
        {
            public string AggregateBuildableType { get; set; }
            public int BuildableLevel { get; set; }
            public bool IsBuilding { get; set; }
            public bool IsUnderConstruction { get; set; }
            public System.Collections.Generic.List<BattlegroundPlacement> Defenses { get; set; }
        }
    }
}
