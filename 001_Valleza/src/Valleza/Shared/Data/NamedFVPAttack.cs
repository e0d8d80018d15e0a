namespace Valleza.Shared.Data
{
    /// <summary>
    /// An attack another player made on this one.
    /// </summary>
    public class NamedFVPAttack
    {
        public string AttackID { get; set; }
        public bool AttackerWon { get; set; }
        public int DefenderSuccessMedals { get; set; }
        public bool CanCollectRewards { get; set; }
    }
}
