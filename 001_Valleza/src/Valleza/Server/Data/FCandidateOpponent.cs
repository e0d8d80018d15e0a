using Valleza.Shared.Data;

namespace Valleza.Server.Data
{
    /// <summary>
    /// An opponent the server offered, on the campaign level named by Level.
    /// </summary>
    public class FCandidateOpponent
    {
        public HumanOpponent HumanOpponent { get; protected set; }
        public string CandidateId => HumanOpponent.OpponentId;
        public string Level => HumanOpponent.Level;

        /// <summary>
        /// What beating the opponent wins, by name and count, as the server tells it.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, int> WinLoot { get; protected set; } = new System.Collections.Generic.Dictionary<string, int>();

        public static FCandidateOpponent Create(HumanOpponent opponent)
        {
            return opponent == null ? null : new FCandidateOpponent() { HumanOpponent = opponent };
        }
    }
}
