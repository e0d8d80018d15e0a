using System;
using UnityEngine;
using ValviLix.Analytics;

namespace Valleza.Analytics.Objects
{
    /// <summary>
    /// Who sent an event and when: the device's IDs and the client's clock.
    /// </summary>
    public class MetaDataObject
    {
        /// <summary>
        /// The advertising ID, where the platform has given one; empty otherwise.
        /// </summary>
        public static string AdvertiserId = string.Empty;

        public static string GetAdvertiserId()
        {
            return AdvertiserId;
        }

        public static string GetIdForVendor()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        public void SetData(AnalyticsRecord record)
        {
            record.Add("device_id", GetIdForVendor());
            record.Add("advertiser_id", GetAdvertiserId());
            record.Add("client_time", DateTime.UtcNow.ToString("o"));
        }
    }
}
