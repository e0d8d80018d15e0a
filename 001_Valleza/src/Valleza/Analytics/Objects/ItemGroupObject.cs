using System.Collections.Generic;
using ValviLix.Analytics;

namespace Valleza.Analytics.Objects
{
    /// <summary>
    /// A group of items by name and count, recorded as name_item=count under the group's name.
    /// </summary>
    public class ItemGroupObject
    {
        public Dictionary<string, int> mData;

        public void SetData(string groupName, Dictionary<string, int> items, AnalyticsRecord record)
        {
            mData = items;
            if (items == null)
                return;
            foreach (KeyValuePair<string, int> item in items)
            {
                record.Add(groupName + "_" + item.Key, item.Value);
            }
        }
    }
}
