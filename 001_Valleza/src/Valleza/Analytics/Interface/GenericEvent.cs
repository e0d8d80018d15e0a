using System.Collections.Generic;
using DeltaDNA;
using ValviLix.Analytics;

namespace Valleza.Analytics.Interface
{
    /// <summary>
    /// An analytics event: the subclasses fill its record, Send logs it through the ValviLix
    /// pipeline, and PopulateDeltaDNAEventBuilder hands the same values to DeltaDNA.
    /// </summary>
    public abstract class GenericEvent
    {
        protected AnalyticsRecord analyticsRecord;

        protected GenericEvent(string recordName)
        {
            analyticsRecord = new AnalyticsRecord(recordName);
        }

        public virtual void Send()
        {
            MonoSingleton<ValviLixInit>.inst.LogAnalyticsRecord(analyticsRecord);
        }

        protected void PopulateDeltaDNAEventBuilder(EventBuilder eventBuilder)
        {
            foreach (KeyValuePair<string, object> entry in analyticsRecord.Data)
            {
                eventBuilder.AddParam(entry.Key, entry.Value);
            }
        }
    }
}
