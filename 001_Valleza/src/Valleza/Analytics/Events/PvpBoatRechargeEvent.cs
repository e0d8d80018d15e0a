using System;
using Valleza.Analytics.Interface;
using Valleza.Analytics.Objects;


namespace Valleza.Analytics.Events
{
    public class PvpBoatRechargeEvent : GenericEvent
    {
        MetaDataObject mMetaData;
        PlayerStateObject mPlayerState;

        public int mBoatSlot = -1;
        public int mGemsDelta;

        public PvpBoatRechargeEvent()
            : base("pvp_boat_recharge")
        {
            mMetaData = new MetaDataObject();
            mPlayerState = new PlayerStateObject();
            mBoatSlot = -1;
            mGemsDelta = 0;
        }
        public void SetData(int boatSlot, int gemsDelta)
        {
            mMetaData.SetData(analyticsRecord);
            mPlayerState.SetData(analyticsRecord);
            analyticsRecord.Add("action_type", analyticsRecord.RecordName);

            analyticsRecord.Add("gems_delta", gemsDelta);
            analyticsRecord.Add("boat_slot", boatSlot);

            mBoatSlot = boatSlot;
            mGemsDelta = gemsDelta;

#if (DELTADNA)
            try
            {
                DeltaDNA.EventBuilder _eventBuilder = new DeltaDNA.EventBuilder();
                base.PopulateDeltaDNAEventBuilder(_eventBuilder);
                
                DeltaDNA.DDNA.Instance.RecordEvent("pvpBoatRecharge", _eventBuilder);
            }
            catch (Exception)
            {
            }
#endif
        }

        public override void Send()
        {
            base.Send();

            if (mGemsDelta != 0)
            {
                var _eventGemLedger = new CurrencyLedgerEvent();
                _eventGemLedger.SetData("Gems", string.Empty, string.Empty, mGemsDelta, analyticsRecord.RecordName, -1f);
                _eventGemLedger.Send();
            }
        }
    }
}
