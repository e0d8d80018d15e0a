// Stand-in for Prime31's GoogleIAB, Google Play billing: nothing is paid here. A purchase attempt fails as
// unpaid; only a test's own call to SetTestPurchase makes the store hold a purchase, which the game must
// then verify and consume like a real one.
using System.Collections.Generic;

public static class GoogleIAB
{
	/// <summary>The billing response code of a purchase that was not paid (the user cancelled).</summary>
	public const int UnpaidResponse = 1;

	private static readonly Dictionary<string, GooglePurchase> purchases = new Dictionary<string, GooglePurchase> ();

	/// <summary>For tests only: the store now holds a paid purchase of the product, once.</summary>
	public static void SetTestPurchase (string productId)
	{
		GooglePurchase purchase = new GooglePurchase ();
		purchase.productId = productId;
		purchase.originalJson = Newtonsoft.Json.JsonConvert.SerializeObject (new Dictionary<string, object> { { "productId", productId }, { "purchaseState", 0 } });
		purchase.signature = string.Empty;
		purchases [productId] = purchase;
	}

	public static void init (string publicKey)
	{
		GoogleIABManager.BillingSupported ();
	}

	/// <summary>The store has no price list here: only the purchases it holds are given back.</summary>
	public static void queryInventory (string[] skus)
	{
		List<GooglePurchase> owned = new List<GooglePurchase> ();
		foreach (string sku in skus) {
			GooglePurchase purchase;
			if (purchases.TryGetValue (sku, out purchase)) {
				owned.Add (purchase);
			}
		}
		GoogleIABManager.QueryInventorySucceeded (owned, new List<GoogleSkuInfo> ());
	}

	public static void purchaseProduct (string sku, string developerPayload)
	{
		GooglePurchase purchase;
		if (purchases.TryGetValue (sku, out purchase)) {
			GoogleIABManager.PurchaseCompleteAwaitingVerification (purchase.originalJson, purchase.signature);
		} else {
			GoogleIABManager.PurchaseFailed ("unpaid: " + sku, UnpaidResponse);
		}
	}

	public static void consumeProduct (string sku)
	{
		GooglePurchase purchase;
		if (sku != null && purchases.TryGetValue (sku, out purchase)) {
			purchases.Remove (sku);
			GoogleIABManager.ConsumePurchaseSucceeded (purchase);
		} else {
			GoogleIABManager.ConsumePurchaseFailed ("no purchase of " + sku + " to consume");
		}
	}
}
