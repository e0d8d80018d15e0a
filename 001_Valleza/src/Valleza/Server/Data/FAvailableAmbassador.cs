using Valleza.Shared.Data;

namespace Valleza.Server.Data
{
    /// <summary>
    /// A card another player offers as a helper, as the client shows it.
    /// </summary>
    public class FAvailableAmbassador
    {
        public FNamedPlayer Player { get; protected set; }
        public string CardName { get; protected set; }
        public int XP { get; protected set; }

        /// <summary>
        /// Null when the server's entry names no player or no card.
        /// </summary>
        public static FAvailableAmbassador CreateFromServer(AvailableAmbassador ambassador)
        {
            if (ambassador == null || ambassador.Player == null || ambassador.CardName == null)
                return null;

            return new FAvailableAmbassador()
            {
                Player = new FNamedPlayer(ambassador.Player),
                CardName = ambassador.CardName,
                XP = ambassador.XP
            };
        }

        /// <summary>
        /// The same player's same card.
        /// </summary>
        public bool IsSameCardInstanceAs(FAvailableAmbassador other)
        {
            return other != null && other.Player.AccountId == Player.AccountId && other.CardName == CardName;
        }
    }
}
