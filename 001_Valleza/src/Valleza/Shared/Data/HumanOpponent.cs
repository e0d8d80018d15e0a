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
    }
}
