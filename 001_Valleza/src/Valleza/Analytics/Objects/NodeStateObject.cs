using Valleza.Server.Data;
using ValviLix.Analytics;

namespace Valleza.Analytics.Objects
{
    /// <summary>
    /// The map node (campaign level) an event happened on, and the placement on it if any.
    /// </summary>
    public class NodeStateObject
    {
        public void SetData(string alternateKey, FBattlegroundPlacement placement, AnalyticsRecord record)
        {
            record.Add("node_name", alternateKey);
            if (placement != null)
                record.Add("placement_guid", placement.GUID);
        }
    }
}
