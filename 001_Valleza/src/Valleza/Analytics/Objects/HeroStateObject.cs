using Valleza.Server.Data;
using ValviLix.Analytics;

namespace Valleza.Analytics.Objects
{
    /// <summary>
    /// The hero an event concerns and its XP for the given player; a placed hero is named by its
    /// placement.
    /// </summary>
    public class HeroStateObject
    {
        public void SetData(FCard hero, AnalyticsRecord record, FPlayer player)
        {
            SetData(hero.Name, record, player);
        }

        public void SetData(FBattlegroundPlacement placement, AnalyticsRecord record, FPlayer player)
        {
            SetData(placement.HeroName, record, player);
        }

        protected void SetData(string heroName, AnalyticsRecord record, FPlayer player)
        {
            record.Add("hero_name", heroName);
            if (player != null && heroName != null)
                record.Add("hero_xp", player.GetCardXP(heroName));
        }
    }
}
