namespace Valleza.Shared.Data
{
    /// <summary>
    /// A player's request to join a guild.
    /// </summary>
    public class GuildMembershipRequest
    {
        public string RequestID { get; set; }
        public PlayerInfo Player { get; set; }
    }
}
