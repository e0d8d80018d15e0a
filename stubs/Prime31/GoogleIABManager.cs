// Stand-in for Prime31's GoogleIABManager: the events through which Google billing answers the game.
using System;
using System.Collections.Generic;

/// <summary>
/// Each event is raised at once, inside the GoogleIAB call that causes it, unlike the Prime31
/// plug-in, whose events arrive later as messages from the Android side.
/// </summary>
public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;

	public static event Action<string> billingNotSupportedEvent;

	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;

	public static event Action<string> queryInventoryFailedEvent;

	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;

	public static event Action<string, int> purchaseFailedEvent;

	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;

	public static event Action<string> consumePurchaseFailedEvent;

	internal static void BillingSupported ()
	{
		if (billingSupportedEvent != null) {
			billingSupportedEvent ();
		}
	}

	internal static void QueryInventorySucceeded (List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null) {
			queryInventorySucceededEvent (purchases, skus);
		}
	}

	internal static void PurchaseCompleteAwaitingVerification (string purchaseData, string signature)
	{
		if (purchaseCompleteAwaitingVerificationEvent != null) {
			purchaseCompleteAwaitingVerificationEvent (purchaseData, signature);
		}
	}

	internal static void PurchaseFailed (string error, int response)
	{
		if (purchaseFailedEvent != null) {
			purchaseFailedEvent (error, response);
		}
	}

	internal static void ConsumePurchaseSucceeded (GooglePurchase purchase)
	{
		if (consumePurchaseSucceededEvent != null) {
			consumePurchaseSucceededEvent (purchase);
		}
	}

	internal static void ConsumePurchaseFailed (string error)
	{
		if (consumePurchaseFailedEvent != null) {
			consumePurchaseFailedEvent (error);
		}
	}
}
