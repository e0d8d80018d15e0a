/*
 * Holds the data for one in-app gem purchase as plain settable properties: store receipt,
 * transaction data, device and platform details, build flag, quantity and item name. IsPredictable
 * returns false.
 */
namespace Valleza.Shared.Commands
{
    public class PurchaseGemsCommand : Valleza.Shared.Commands.Command
    {
        public string AdvertiserID { get; set; }
        public string DeviceID { get; set; }
        public string ProductId { get; set; }
        public string Base64EncodedTransactionReceipt { get; set; }
        /// <summary>
        /// Held as a string, not parsed into a time value.
        /// </summary>
        public string StoreConfirmationTime { get; set; }
        public string IapTransactionData { get; set; }
        public string Platform { get; set; }
        public bool IsProductionBuild { get; set; }
        public int Quantity { get; set; }
        public string StoreItemName { get; set; }

        public override bool IsPredictable()
        {
            return false;
        }
    }
}
