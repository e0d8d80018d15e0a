using System;
using Valleza.Analytics.Interface;
using Valleza.Analytics.Objects;


namespace Valleza.Analytics.Events
{
    public class RansomEvent : GenericEvent
    {
        MetaDataObject mMetaData;
        PlayerStateObject mPlayerState;
        NodeStateObject mNodeState;
        public RansomEvent()
            : base("ransom")
        {
            mMetaData = new MetaDataObject();
            mPlayerState = new PlayerStateObject();
            mNodeState = new NodeStateObject();
        }
        public void SetData(string alternateKey)
        {
            mMetaData.SetData(analyticsRecord);
            mPlayerState.SetData(analyticsRecord);
            mNodeState.SetData(alternateKey, null, analyticsRecord);
            analyticsRecord.Add("action_type", analyticsRecord.RecordName);
#if (DELTADNA)
            try
            {
                DeltaDNA.EventBuilder _eventBuilder = new DeltaDNA.EventBuilder();
                base.PopulateDeltaDNAEventBuilder(_eventBuilder);

                DeltaDNA.DDNA.Instance.RecordEvent("ransom", _eventBuilder);
            }
            catch (Exception)
            {
            }
#endif
        }

        public override void Send()
        {
            base.Send();
        }
    }

}
