/// <summary>
/// A purchase that the app store completed: what was bought, the store's receipt and when it confirmed it,
/// as the analytics events and the server's purchase command take it.
/// </summary>
public class PurchaseCompleteEventData
{
	public string Platform { get; set; }

	public string IapTransactionData { get; set; }

	public string ProductId { get; set; }

	public FIAPPack Pack { get; set; }

	public string CurrencyName { get; set; }

	public string StoreConfirmationTime { get; set; }

	public string Base64Receipt { get; set; }

	public bool IsProductionBuild { get; set; }

	public string StoreItemName { get; set; }
}
