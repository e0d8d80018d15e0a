using System.Collections.Generic;

namespace Valleza.Shared.Data
{
    /// <summary>
    /// Everything the server knows of a player, sent whole when a session starts.
    /// </summary>
    public class PlayerContext
    {
        public Player Player { get; set; }
        public Ambassador Ambassador { get; set; }
        public Guild Guild { get; set; }
        public List<GuildMember> GuildRoster { get; set; }
        public List<GuildMembershipRequest> GuildRequests { get; set; }
        public string ExperimentGroup { get; set; }
    }
}
