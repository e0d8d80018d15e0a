namespace Valleza.Shared.Data
{
    /// <summary>
    /// A match the server started.
    /// </summary>
    public class StartedGame
    {
        public enum MapSubtype
        {
            None,
            Town,
            Story,
            Challenge,
            FVP,
            Repel,
            BattlegroundEdit
        }

        public string GameId { get; set; }
        public MapSubtype MapType { get; set; }
    }
}
