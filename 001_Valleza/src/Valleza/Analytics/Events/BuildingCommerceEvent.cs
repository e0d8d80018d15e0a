using System;
using Valleza.Analytics.Interface;
using Valleza.Analytics.Objects;


namespace Valleza.Analytics.Events
{
    public class BuildingCommerceEvent : GenericEvent
    {
        MetaDataObject mMetaData;
        PlayerStateObject mPlayerState;
        NodeStateObject mNodeState;
        BuildingObject mBuildingObject;

        public int mResourceDelta;
        public int mResourceId;
        public int mGemsDelta;
        public float mSaleModifier;

        public BuildingCommerceEvent()
            : base("building_commerce")
        {
            mMetaData = new MetaDataObject();
            mPlayerState = new PlayerStateObject();
            mNodeState = new NodeStateObject();
            mBuildingObject = new BuildingObject();
        }
        public void SetData(string alternateKey, int currentCapacity, string actionType, int resourceId, int resourceDelta, int gemsDelta, Server.Data.FBattlegroundPlacement placement, float saleModifier)
        {
            mMetaData.SetData(analyticsRecord);
            mPlayerState.SetData(analyticsRecord);
            mNodeState.SetData(alternateKey, placement, analyticsRecord);
            mBuildingObject.SetData(alternateKey, placement, currentCapacity, analyticsRecord);
            analyticsRecord.Add("action_type", actionType);

            var resourceType = FApp.ResourceManager.GetType(resourceId);
            if (resourceType != null && FUtil.Valid(resourceType.Name))
                analyticsRecord.Add(resourceType.Name.ToLower() + "_delta", resourceDelta);
            else
                analyticsRecord.Add("gold_delta", resourceDelta);

            analyticsRecord.Add("gems_delta", gemsDelta);

            mResourceDelta = resourceDelta;
            mGemsDelta = gemsDelta;
            mResourceId = resourceId;
            mSaleModifier = saleModifier;

#if (DELTADNA)
            try
            {
                DeltaDNA.EventBuilder _eventBuilder = new DeltaDNA.EventBuilder();
                base.PopulateDeltaDNAEventBuilder(_eventBuilder);
                
                DeltaDNA.DDNA.Instance.RecordEvent("buildingCommerce", _eventBuilder);
            }
            catch (Exception)
            {
            }
#endif
        }


        public override void Send()
        {
            base.Send();

            if (mResourceDelta != 0)
            {
                var _eventResourceLedger = new CurrencyLedgerEvent();
                var resourceType = FApp.ResourceManager.GetType(mResourceId);
                if (resourceType != null && FUtil.Valid(resourceType.Name))
                {
                    _eventResourceLedger.SetData(resourceType.Name, string.Empty, string.Empty, mResourceDelta, analyticsRecord.RecordName, mSaleModifier);
                    _eventResourceLedger.Send();
                }
            }
            if (mGemsDelta != 0)
            {
                var _eventGemLedger = new CurrencyLedgerEvent();
                _eventGemLedger.SetData("Gems", string.Empty, string.Empty, mGemsDelta, analyticsRecord.RecordName, -1f);
                _eventGemLedger.Send();
            }
        }
    }
}
