using Valleza.Shared.Data;

namespace Valleza.Server.Data
{
    /// <summary>
    /// A hero or defense the player placed on a battleground. Items the map starts with are the
    /// map's own and are not sent to the server.
    /// </summary>
    public class FBattlegroundPlacement
    {
        public string GUID { get; set; }
        public string HeroName { get; set; }
        public string DefenseName { get; set; }
        public float X { get; set; }
        public float Z { get; set; }
        public bool isStartingMapItem { get; set; }

        public BattlegroundPlacement ToServerFormat()
        {
            return new BattlegroundPlacement()
            {
                GUID = GUID,
                HeroName = HeroName,
                DefenseName = DefenseName,
                X = X,
                Z = Z
            };
        }
    }
}
