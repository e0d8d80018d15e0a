using Valleza.Analytics.Interface;
using Valleza.Analytics.Objects;

namespace Valleza.Analytics.Events
{
    /// <summary>
    /// One entry of the currency ledger: how much of a currency the player gained (positive) or
    /// lost (negative), and why.
    /// </summary>
    public class CurrencyLedgerEvent : GenericEvent
    {
        MetaDataObject mMetaData = new MetaDataObject();

        public CurrencyLedgerEvent()
            : base("currency_ledger")
        {
        }

        /// <summary>
        /// A modifier below zero is left out of the record.
        /// </summary>
        public void SetData(string currencyName, string sink, string source, int delta, string reason, float modifier)
        {
            mMetaData.SetData(analyticsRecord);
            analyticsRecord.Add("currency_name", currencyName);
            analyticsRecord.Add("sink", sink);
            analyticsRecord.Add("source", source);
            analyticsRecord.Add("delta", delta);
            analyticsRecord.Add("reason", reason);
            if (modifier >= 0f)
                analyticsRecord.Add("modifier", (double)modifier);
        }
    }
}
