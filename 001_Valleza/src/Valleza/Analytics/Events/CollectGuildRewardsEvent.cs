/*
 * Records a guild-reward claim as one analytics record, then logs each claimed reward as its own
 * currency-ledger gain. SetData must run before Send. It fills the record and keeps the reward
 * dictionary that Send later walks. Each ledger entry takes this record's name as its reason.
 */
using System.Collections.Generic;
using Valleza.Analytics.Interface;
using Valleza.Analytics.Objects;

namespace Valleza.Analytics.Events
{
    /// <summary>
    /// The player claimed a guild season's rewards; each reward is a ledger gain.
    /// </summary>
    public class CollectGuildRewardsEvent : GenericEvent
    {
        MetaDataObject mMetaData = new MetaDataObject();
        PlayerStateObject mPlayerState = new PlayerStateObject();
        ItemGroupObject mRewards = new ItemGroupObject();

        public CollectGuildRewardsEvent()
            : base("collect_guild_rewards")
        {
        }

        public void SetData(Dictionary<string, int> rewards, string seasonId, int guildScore, int guildLevel, int playerMedals, int guildLostScore, int guildBattleCount)
        {
            // The device, clock and player fields go in first. The rewards follow as
            // rewards_<name> keys, then the season figures.
            mMetaData.SetData(analyticsRecord);
            mPlayerState.SetData(analyticsRecord);
            mRewards.SetData("rewards", rewards, analyticsRecord);
            analyticsRecord.Add("season_id", seasonId);
            analyticsRecord.Add("guild_score", guildScore);
            analyticsRecord.Add("guild_level", guildLevel);
            analyticsRecord.Add("player_medals", playerMedals);
            analyticsRecord.Add("guild_lost_score", guildLostScore);
            analyticsRecord.Add("guild_battle_count", guildBattleCount);
        }

        public override void Send()
        {
            base.Send();

            // mData is null when SetData got no rewards or was never called. In that case only the
            // main record is sent.
            if (mRewards.mData != null)
            {
                foreach (KeyValuePair<string, int> reward in mRewards.mData)
                {
                    var ledgerEvent = new CurrencyLedgerEvent();
                    // The -1 modifier keeps the modifier out of the ledger record, and sink and
                    // source stay empty. A reward of Gold=50 gives a ledger delta of 50 with
                    // reason collect_guild_rewards.
                    ledgerEvent.SetData(reward.Key, string.Empty, string.Empty, reward.Value, analyticsRecord.RecordName, -1f);
                    ledgerEvent.Send();
                }
            }
        }
    }
}
