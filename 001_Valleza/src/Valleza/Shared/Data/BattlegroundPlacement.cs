namespace Valleza.Shared.Data
{
    /// <summary>
    /// A hero or a defense placed on a battleground: HeroName is set for a hero, DefenseName for a
    /// defense.
    /// </summary>
    public class BattlegroundPlacement : System.ICloneable
    {
        public string GUID { get; set; }
        public string HeroName { get; set; }
        public string DefenseName { get; set; }
        public float X { get; set; }
        public float Z { get; set; }
        public int XP { get; set; }
        public System.DateTime LastUpgradeTime { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
