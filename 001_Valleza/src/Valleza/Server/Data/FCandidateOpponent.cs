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

        public static FCandidateOpponent Create(HumanOpponent opponent)
        {
            return opponent == null ? null : new FCandidateOpponent() { HumanOpponent = opponent };
        }
    }
}
