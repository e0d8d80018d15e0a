/*
 * Copies the fields the client needs from a server attack record into a plain object.
 */
using Valleza.Shared.Data;

namespace Valleza.Server.Data
{
    /// <summary>
    /// An attack on this player, as the client shows it.
    /// </summary>
    public class FAttackReport
    {
        public string AttackID { get; set; }
        public bool AttackerWon { get; set; }
        public int DefenderSuccessMedals { get; set; }
        public bool CanCollectRewards { get; set; }

        public static FAttackReport CreateFromAttack(NamedFVPAttack attack)
        {
            // A null attack gives a null report, so callers must check the result.
            if (attack == null)
                return null;

            return new FAttackReport()
            {
                AttackID = attack.AttackID,
                AttackerWon = attack.AttackerWon,
                DefenderSuccessMedals = attack.DefenderSuccessMedals,
                CanCollectRewards = attack.CanCollectRewards
            };
        }
    }
}
