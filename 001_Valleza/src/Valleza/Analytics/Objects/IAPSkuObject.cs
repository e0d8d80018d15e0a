/*
 * Writes an in-app purchase's details into a record the caller owns, under fixed keys, so each
 * purchase event that uses it shares one field layout. Nothing is kept on the object itself.
 */
using ValviLix.Analytics;

namespace Valleza.Analytics.Objects
{
    /// <summary>
    /// An in-app purchase: what was bought, for how much, and how the store and the server
    /// answered.
    /// </summary>
    public class IAPSkuObject
    {
        public void SetData(string currencyName, float usdCost, string pricingTier, string purchaseCurrencyCode, int quantity, string sku, bool isConsumable, string storeConfirmationTime, string displayName, bool attemptDidSucceed, bool didTryToValidate, bool didValidateSuccessfully, string iapReceipt, string iapTransactionData, string errorData, AnalyticsRecord record)
        {
            record.Add("currency_name", currencyName);
            // The float cost is widened to double before it goes into the record.
            record.Add("usd_cost", (double)usdCost);
            record.Add("pricing_tier", pricingTier);
            record.Add("purchase_currency_code", purchaseCurrencyCode);
            record.Add("quantity", quantity);
            record.Add("sku", sku);
            // The four flags below are written as "True" or "False" text rather than as booleans.
            record.Add("is_consumable", isConsumable.ToString());
            record.Add("store_confirmation_time", storeConfirmationTime);
            record.Add("display_name", displayName);
            record.Add("attempt_succeeded", attemptDidSucceed.ToString());
            record.Add("tried_to_validate", didTryToValidate.ToString());
            record.Add("validated", didValidateSuccessfully.ToString());
            record.Add("iap_receipt", iapReceipt);
            // The transaction data goes under the iap_transaction_id key, not under a name
            // matching its parameter.
            record.Add("iap_transaction_id", iapTransactionData);
            record.Add("error_data", errorData);
        }
    }
}
