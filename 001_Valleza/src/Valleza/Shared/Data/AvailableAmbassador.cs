namespace Valleza.Shared.Data
{
    /// <summary>
    /// A card another player offers as a helper.
    /// </summary>
    public class AvailableAmbassador
    {
        public PlayerInfo Player { get; set; }
        public string CardName { get; set; }
        public int XP { get; set; }
    }
}
