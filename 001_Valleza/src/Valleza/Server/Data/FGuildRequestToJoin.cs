using Valleza.Shared.Data;

namespace Valleza.Server.Data
{
    /// <summary>
    /// A player's request to join the guild, as the client shows it.
    /// </summary>
    public class FGuildRequestToJoin
    {
        public FGuildRequestToJoin(GuildMembershipRequest request)
        {
            RequestID = request.RequestID;
            Player = new FNamedPlayer(request.Player);
        }

        public string RequestID { get; protected set; }
        public FNamedPlayer Player { get; protected set; }
    }
}
