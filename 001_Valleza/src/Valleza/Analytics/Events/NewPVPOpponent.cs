/*
 * Records that a new versus opponent was offered for a map node's boat slot. When gems changed
 * hands, it also logs a matching currency-ledger entry. SetData stores the gem change so that
 * Send, which must be called after it, knows whether the ledger entry is needed.
 */
using Valleza.Analytics.Interface;
using Valleza.Analytics.Objects;
using Valleza.Shared.Data;

namespace Valleza.Analytics.Events
{
    /// <summary>
    /// A new player-versus-player opponent was offered on a campaign level.
    /// </summary>
    public class NewPVPOpponent : GenericEvent
    {
        MetaDataObject mMetaData = new MetaDataObject();
        PlayerStateObject mPlayerState = new PlayerStateObject();
        int mGemsDelta;

        public NewPVPOpponent()
            : base("new_pvp_opponent")
        {
        }

        public void SetData(string alternateKey, int slot, int gemsDelta, HumanOpponent opponent)
        {
            mMetaData.SetData(analyticsRecord);
            mPlayerState.SetData(analyticsRecord);
            analyticsRecord.Add("node_name", alternateKey);
            analyticsRecord.Add("boat_slot", slot);
            analyticsRecord.Add("gems_delta", gemsDelta);
            // A null opponent leaves opponent_id out of the record.
            if (opponent != null)
                analyticsRecord.Add("opponent_id", opponent.OpponentId);
            mGemsDelta = gemsDelta;
        }

        public override void Send()
        {
            base.Send();

            // A zero change logs no ledger entry. A negative change is logged as a loss, so -20
            // gems gives a delta of -20.
            if (mGemsDelta != 0)
            {
                var ledgerEvent = new CurrencyLedgerEvent();
                ledgerEvent.SetData("Gems", string.Empty, string.Empty, mGemsDelta, analyticsRecord.RecordName, -1f);
                ledgerEvent.Send();
            }
        }
    }
}
