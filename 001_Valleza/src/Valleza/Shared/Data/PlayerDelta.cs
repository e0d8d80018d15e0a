using System.Collections.Generic;

namespace Valleza.Shared.Data
{
    /// <summary>
    /// The part of the player's state that a command changed, sent with the command's result.
    /// </summary>
    public class PlayerDelta
    {
        /// <summary>
        /// New opponents keyed by the slot they fill.
        /// </summary>
        public Dictionary<int, HumanOpponent> ReplacementOpponents { get; set; }

        /// <summary>
        /// The player's guild score by season.
        /// </summary>
        public Dictionary<string, int> NewSeasonScores { get; set; }

        public bool HasReplacementOpponent(int slot)
        {
            return ReplacementOpponents != null && ReplacementOpponents.ContainsKey(slot);
        }
    }
}
