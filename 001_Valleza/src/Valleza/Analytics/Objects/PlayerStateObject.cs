using ValviLix.Analytics;

namespace Valleza.Analytics.Objects
{
    /// <summary>
    /// Where the player stands when an event happens: who they are and how far they have come.
    /// Nothing is recorded before the player's data is loaded.
    /// </summary>
    public class PlayerStateObject
    {
        public void SetData(AnalyticsRecord record)
        {
            FPlayerData playerData = FApp.PlayerData;
            if (playerData == null)
                return;

            record.Add("player_guid", playerData.PlayerGuid.ToString());
            record.Add("gold", playerData.Gold);
            record.Add("castle_level", playerData.CastleLevel);
            record.Add("story_level", playerData.CurrentStoryLevel);
        }
    }
}
