using System;
using Valleza.Analytics.Interface;
using Valleza.Analytics.Objects;


namespace Valleza.Analytics.Events
{
    public class GuildEvent : GenericEvent
    {
        MetaDataObject mMetaData;
        PlayerStateObject mPlayerState;

        public int mResourceId;
        public int mResourceDelta;
        public int mGemsDelta;
        public string mActionName = string.Empty;

        public GuildEvent()
            : base("guild_event")
        {
            mMetaData = new MetaDataObject();
            mPlayerState = new PlayerStateObject();
        }


        public void SetManageMemberData(string guildName, string actionName, string accountName, string role, int resourceId, int resourceDelta, int gemsDelta)
        {
            mMetaData.SetData(analyticsRecord);
            mPlayerState.SetData(analyticsRecord);

            analyticsRecord.Add("action_type", actionName);

            if (FUtil.Valid(guildName))
                analyticsRecord.Add("guild_name", guildName);

            if (FUtil.Valid(accountName))
                analyticsRecord.Add("managed_member", accountName);

            if (FUtil.Valid(role))
                analyticsRecord.Add("member_role", role);


            var resourceType = FApp.ResourceManager.GetType(resourceId);
            string _deltaKey = resourceType == null || !FUtil.Valid(resourceType.Name) ? "gold_delta" : resourceType.Name.ToLower() + "_delta";
            analyticsRecord.Add(_deltaKey, resourceDelta);
            analyticsRecord.Add("gems_delta", gemsDelta);

            mActionName = actionName;
            mResourceDelta = resourceDelta;
            mGemsDelta = gemsDelta;
            mResourceId = resourceId;
        }
        public void SetData(string guildName, string actionName, int resourceId, int resourceDelta, int gemsDelta)
        {
            mMetaData.SetData(analyticsRecord);
            mPlayerState.SetData(analyticsRecord);

            analyticsRecord.Add("action_type", actionName);
            if (FUtil.Valid(guildName))
                analyticsRecord.Add("guild_name", guildName);

            var resourceType = FApp.ResourceManager.GetType(resourceId);
            string _deltaKey = resourceType == null || !FUtil.Valid(resourceType.Name) ? "gold_delta" : resourceType.Name.ToLower() + "_delta";
            analyticsRecord.Add(_deltaKey, resourceDelta);
            analyticsRecord.Add("gems_delta", gemsDelta);

            mActionName = actionName;
            mResourceDelta = resourceDelta;
            mGemsDelta = gemsDelta;
            mResourceId = resourceId;

#if (DELTADNA)
            try
            {
                DeltaDNA.EventBuilder _eventBuilder = new DeltaDNA.EventBuilder();
                base.PopulateDeltaDNAEventBuilder(_eventBuilder);
                
                DeltaDNA.DDNA.Instance.RecordEvent("guild", _eventBuilder);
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
                var resourceType = FApp.ResourceManager.GetType(mResourceId);
                if (resourceType != null && FUtil.Valid(resourceType.Name))
                {

                    var _eventResourceLedger = new CurrencyLedgerEvent();
                    _eventResourceLedger.SetData(resourceType.Name, string.Empty, string.Empty, mResourceDelta, mActionName, -1f);
                    _eventResourceLedger.Send();
                }
            }
            if (mGemsDelta != 0)
            {
                var _eventGemLedger = new CurrencyLedgerEvent();
                _eventGemLedger.SetData("Gems", string.Empty, string.Empty, mGemsDelta, mActionName, -1f);
                _eventGemLedger.Send();
            }
        }

    }
}
