using Valleza.Server.Data;
using ValviLix.Analytics;

namespace Valleza.Analytics.Objects
{
    /// <summary>
    /// The building an event concerns: the defense placed there, or else the node itself.
    /// </summary>
    public class BuildingObject
    {
        public string BuildingName { get; protected set; }

        public void SetData(string alternateKey, FBattlegroundPlacement placement, int currentCapacity, AnalyticsRecord record)
        {
            BuildingName = placement != null && placement.DefenseName != null ? placement.DefenseName : alternateKey;
            record.Add("building_name", BuildingName);
            record.Add("building_capacity", currentCapacity);
        }
    }
}
