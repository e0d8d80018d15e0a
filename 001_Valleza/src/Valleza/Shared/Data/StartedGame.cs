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
    }
}
