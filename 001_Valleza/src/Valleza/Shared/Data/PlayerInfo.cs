/*
 * A player's PlayFab id and username, as guild members, requests, opponents and ambassadors carry
 * it.
 */
namespace Valleza.Shared.Data
{
    public class PlayerInfo
    {
        public string PlayFabId { get; set; }
        public string Username { get; set; }
    }
}
