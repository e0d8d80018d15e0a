/*
 * Connects the game's in-app purchase flow to the Google Play billing plugin and turns the
 * plugin's callbacks into the game's own static events. Init subscribes the handlers and starts
 * billing. Once billing is supported, the inventory query fetches prices for every pack with a
 * store ID and replays owned purchases. Purchase records the requested store ID and resets the
 * consume counter, which the consume-failure handler reads when it retries. Consumable purchases
 * are consumed first and then completed. Completion applies the pack, sends an analytics attempt
 * event and raises PurchaseCompleteEvent or PurchaseCanceledEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valleza.Analytics.Events;

public class FStorekit {

  /// <summary>
  /// Caps the consume calls for one purchase. With 3, the first consume raises the count to 1, two
  /// failures retry at 2 and 3, and the next failure reports a cancel.
  /// </summary>
  public const int MaxPurchaseConsumeAttemptCount = 3;

  /// <summary>
  /// Set when a restore starts its inventory query, and cleared by both inventory result handlers.
  /// </summary>
  protected static bool mRestoringPurchases = false;

  /// <summary>
  /// Store ID from the latest Purchase call. Consume retries and cancels use it because the failure
  /// callbacks carry no product ID.
  /// </summary>
  protected static string mLastPurchaseRequestID = null;
  /// <summary>
  /// Consume calls made for the current purchase. Purchase resets it to zero.
  /// </summary>
  protected static int mLastPurchaseConsumeAttemptCount = 0;

  /// <summary>
  /// Android application class that is asked for a currency guess, because the SKU data carries no
  /// currency.
  /// </summary>
  private static UnityEngine.AndroidJavaClass mAppObject = new UnityEngine.AndroidJavaClass("com.belrelin.theincorruptibles.VallezaApplication");

  public static event Action PricesUpdatedEvent;

  public static event Action<PurchaseCompleteEventData, bool> PurchaseCompleteEvent;

  public static event Action<string> PurchaseCanceledEvent;

  public static event Action RestorePurchasesSucceededEvent;

  public static event Action RestorePurchasesFailedEvent;

  /// <summary>
  /// Calls to this method are compiled only when DEBUG_IAP is defined.
  /// </summary>
  [System.Diagnostics.Conditional("DEBUG_IAP")]
  public static void Log(string str) {
  }

  public static bool Available {
    get {
      return true;
    }
  }

	/// <summary>
	/// Each handler is removed before it is added, so calling Init again leaves one subscription
	/// per event instead of duplicates. The billing-supported event then starts the inventory
	/// query.
	/// </summary>
	public static void Init() {
    GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= GooglePlayPurchaseCompleteAwaitingVerificationEvent;
    GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += GooglePlayPurchaseCompleteAwaitingVerificationEvent;
    
    GoogleIABManager.billingSupportedEvent -= GooglePlayBillingSupportedEvent;
    GoogleIABManager.billingSupportedEvent += GooglePlayBillingSupportedEvent;

    GoogleIABManager.billingNotSupportedEvent -= GooglePlayBillingNotSupportedEvent;
    GoogleIABManager.billingNotSupportedEvent += GooglePlayBillingNotSupportedEvent;

    GoogleIABManager.queryInventorySucceededEvent -= GooglePlayQueryInventorySucceededEvent;
    GoogleIABManager.queryInventorySucceededEvent += GooglePlayQueryInventorySucceededEvent;
    
    GoogleIABManager.queryInventoryFailedEvent -= GooglePlayQueryInventoryFailedEvent;
    GoogleIABManager.queryInventoryFailedEvent += GooglePlayQueryInventoryFailedEvent;
    
    GoogleIABManager.purchaseFailedEvent -= GooglePlayPurchaseFailedEvent;
    GoogleIABManager.purchaseFailedEvent += GooglePlayPurchaseFailedEvent;
    
    GoogleIABManager.consumePurchaseSucceededEvent -= GooglePlayConsumePurchaseSucceededEvent;
    GoogleIABManager.consumePurchaseSucceededEvent += GooglePlayConsumePurchaseSucceededEvent;
    
    GoogleIABManager.consumePurchaseFailedEvent -= GooglePlayConsumePurchaseFailedEvent;
    GoogleIABManager.consumePurchaseFailedEvent += GooglePlayConsumePurchaseFailedEvent;

    GoogleIAB.init(FVersionInfo.GooglePlayPublicKey);
	}

  /// <summary>
  /// Reads productId from the purchase JSON and routes the purchase. A pack marked SinglePurchase
  /// completes at once. Anything else, including an ID with no matching pack, is consumed first and
  /// completes later from the consume-success handler.
  /// </summary>
  public static void GooglePlayServerVerifySucceededEvent( string purchaseData, string signature, bool isRestore ) {
    Dictionary<string, object> purchaseDict = purchaseData.dictionaryFromJson();
    string productId = string.Empty;

    if ( purchaseDict.ContainsKey( "productId" ) ) {
      productId = purchaseDict["productId"].ToString();      
    }

    FIAPPack pack = FIAPManager.GetPackByStoreID( productId );

    if ( pack != null && pack.SinglePurchase ) {
      // non consumables do not need to be consumed
      PurchaseComplete( purchaseData, signature, isRestore, false );
    } else {
      // Counts this consume toward MaxPurchaseConsumeAttemptCount.
      mLastPurchaseConsumeAttemptCount++;
      GoogleIAB.consumeProduct( productId );
    }
  }

  public static void GooglePlayPurchaseFailedEvent(string error, int response) {
    GooglePlayPurchaseFailedEventInternal( error, response, false);
  }

  /// <summary>
  /// Reports the failure as a cancel of the last requested store ID. When the failure did not come
  /// from the inventory path, it then runs ProcessPendingReceipts, which starts a full restore
  /// through the inventory query.
  /// </summary>
  public static void GooglePlayPurchaseFailedEventInternal( string error, int response, bool fromInventory ) {
    PurchaseCanceled(mLastPurchaseRequestID, error);
    if (!fromInventory) {
      ProcessPendingReceipts();
    }
  }

  // event product consume was success
  public static void GooglePlayConsumePurchaseSucceededEvent(GooglePurchase purchase) {
    // Signature used when the purchase carries none, so PurchaseComplete always gets a non-empty
    // receipt value.
    string sig = "12345";
    
    if (!string.IsNullOrEmpty(purchase.signature)) {
      sig = purchase.signature;
    }
    PurchaseComplete( purchase.originalJson, sig, false, false);
  }

  // event product consume failed
  public static void GooglePlayConsumePurchaseFailedEvent(string error) {
    // Retries with the last requested store ID while the count is below the cap. A count of 2
    // becomes 3 and retries; a count of 3 reports a cancel with the store's error.
    if (mLastPurchaseConsumeAttemptCount < MaxPurchaseConsumeAttemptCount) {
      mLastPurchaseConsumeAttemptCount++;
      GoogleIAB.consumeProduct(mLastPurchaseRequestID);
    } else {
      PurchaseCanceled(mLastPurchaseRequestID, error);
    }
  }

  public static void GooglePlayBillingSupportedEvent() {
    GooglePlayQueryInventory();
  }

	/// <summary>
	/// Queries only packs with a non-empty StoreID, so packs without one never receive a price. The
	/// results arrive through the succeeded or failed inventory handlers.
	/// </summary>
	public static void GooglePlayQueryInventory() {
    List<string> productIds = new List<string>();

    foreach (KeyValuePair<string, FIAPPack> pair in FIAPManager.Packs) {
      FIAPPack pack = pair.Value;
      if (!string.IsNullOrEmpty(pack.StoreID)) {
        productIds.Add(pack.StoreID);
      }
    }
    
    GoogleIAB.queryInventory(productIds.ToArray());
  }
  
  public static void GooglePlayBillingNotSupportedEvent(string error) {
  }

  public static void GooglePlayQueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos) {    
    // One currency value is applied to every SKU in this result.
    string currency = mAppObject.CallStatic<string>("GetCurrencyGuess");

    List<string> skuIDList = new List<string>();
    List<string> priceStringList = new List<string>();
    List<string> currencyList = new List<string>();
    List<float> priceList = new List<float>();

    // there is no currency data available on each returned sku
    foreach(GoogleSkuInfo info in skuInfos){
      // SKUs missing an ID or a price are dropped from all four lists together. This keeps the
      // lists the same length, which ProductsFetched requires before it applies anything.
      if (string.IsNullOrEmpty(info.productId) || string.IsNullOrEmpty(info.price)) {
        continue;
      }

      skuIDList.Add(info.productId);
      priceStringList.Add(info.price);

      // The parsed number becomes pack.Cost, while the raw string is kept for display.
      priceList.Add(FUtil.HackyGetFloatFromCurrency(info.price));
      currencyList.Add(currency);
    }

    ProductsFetched(skuIDList.ToArray(), priceStringList.ToArray(), currencyList.ToArray(), priceList.ToArray());

    // Replays each owned purchase that has a known pack, unless player data already records that
    // pack as a purchased non-consumable. Consumables among them are consumed and completed again
    // through the normal path.
    foreach (GooglePurchase purchase in purchases) {
      FIAPPack pack = FIAPManager.GetPackByStoreID( purchase.productId );
      if (pack == null) { continue; }
      // check if the user already owns this item
      if ( pack != null && FApp.PlayerData.HasPurchasedNonConsumableIAP( pack.Name ) ) { continue; } // already owns
      GooglePlayPurchaseCompleteAwaitingVerificationInternal( purchase.originalJson, purchase.signature, true );
    }

    // This runs after every successful query, including the one triggered by billing support at
    // startup. So player data is saved and the restore-succeeded event fires even when no restore
    // was requested.
    mRestoringPurchases = false;
    RestorePurchasesComplete();
  }

  /// <summary>
  /// The error text stops at RestorePurchasesFailed, and listeners get the event without it.
  /// </summary>
  public static void GooglePlayQueryInventoryFailedEvent (string error) {
    mRestoringPurchases = false;
    RestorePurchasesFailed(error);
  }

  public static void GooglePlayPurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature) {
    GooglePlayPurchaseCompleteAwaitingVerificationInternal( purchaseData, signature, false );
  }

  /// <summary>
  /// Live purchases and inventory replays both enter the verify handler here.
  /// </summary>
  public static void GooglePlayPurchaseCompleteAwaitingVerificationInternal( string purchaseData, string signature, bool fromInventory ) {
    GooglePlayServerVerifySucceededEvent( purchaseData, signature, false);
  }

  /// <summary>
  /// Writes the same cost string and loaded flag to every pack in StoreIDMap, replacing any
  /// per-pack prices set by ProductsFetched.
  /// </summary>
  public static void SetAllPricing(string name, bool loaded) {
    foreach (KeyValuePair<string, FIAPPack> pair in FIAPManager.StoreIDMap) {
      FIAPPack pack = pair.Value;
      pack.ExternalCostString = name;
      pack.ExternalCostLoaded = loaded;
    }
  }

  /// <summary>
  /// Coroutine that yields once and then completes with storeID as the purchase data and
  /// fakePurchase set to true.
  /// </summary>
  public static IEnumerator MakeFakePurchase(string storeID) {
    yield return new UnityEngine.WaitForSeconds(0f);
    PurchaseComplete( storeID,  "12345", false, true );
  }

	/// <summary>
	/// Coroutine that waits two seconds and then raises restore failure or success, depending on
	/// RangeInt(0, 1).
	/// </summary>
	public static IEnumerator FakeRestorePurchases() {
		yield return new UnityEngine.WaitForSeconds(2);

    if (FRandom.Generic.RangeInt( 0, 1 ) == 0) {
      RestorePurchasesFailed("fake failure");  
    } else {
      RestorePurchasesComplete();
    }
  }

  /// <summary>
  /// Stores the store ID and resets the counter before the request, because the consume and failure
  /// callbacks read both. Each request sends a fresh GUID string as its second argument.
  /// </summary>
  public static void Purchase(string storeID) {
    mLastPurchaseRequestID = storeID;
    mLastPurchaseConsumeAttemptCount = 0;
    Guid guid = Guid.NewGuid();
    GoogleIAB.purchaseProduct( storeID, guid.ToString() );
  }
  
	/// <summary>
	/// Uses the same inventory query as startup. The outcome arrives through the inventory result
	/// handlers.
	/// </summary>
	public static void RestorePurchases() {
    mRestoringPurchases = true;
    GooglePlayQueryInventory();
  }

  public static bool IsNonConsumablePurchased(string storeID) {
    if ( string.IsNullOrEmpty( storeID ) ) { return false; }

    return false;
  }

  public static void ProductsFetchFailed() {
  }

	/// <summary>
	/// The arrays are parallel by index. Any length mismatch, such as two IDs with one price, drops
	/// the whole update and skips PricesUpdated. IDs without a pack are skipped one by one.
	/// </summary>
	public static void ProductsFetched(string[] idList, string[] priceList, string[] currencyList, float[] priceValueList) {
		if (idList.Length != priceList.Length ||  idList.Length != currencyList.Length || idList.Length != priceValueList.Length) { 
			return;
		}

		for (int i = 0; i < idList.Length; ++i) {
			string itemId = idList[i];
      FIAPPack pack = FIAPManager.GetPackByStoreID( itemId );
			if ( pack == null ) {
				// product was removed. Could be a badge coming in the future that's already invisible or something else
				continue;
			}

			pack.ExternalCostString = priceList[i];
			pack.ISOCurrencyCode = currencyList[i];
			pack.Cost = priceValueList[i];

			// Mark it as loaded.
			pack.ExternalCostLoaded = true;
		}

    // Raised once after the loop, even when no pack matched.
    PricesUpdated();    
  }

  public static void PricesUpdated() {
    // notify UI
    if ( PricesUpdatedEvent != null ) {
      PricesUpdatedEvent();
    }
  }

  public static void ApplePurchaseComplete( string storeID, int repurchase ) {
	}

  /// <summary>
  /// productId stays empty when the JSON is null or has no productId key. An ID without a pack
  /// returns with no analytics and no event. Otherwise pack.Apply decides success, the analytics
  /// event is sent either way, and only then is the outcome event raised.
  /// </summary>
  public static void PurchaseComplete( string purchaseData, string base64Receipt, bool repurchase, bool fakePurchase ) {
    string productId = string.Empty;
    string platform = string.Empty;
    string iaptransaction = string.Empty;
    Dictionary<string, object> purchaseDict = purchaseData.dictionaryFromJson();

    if ( purchaseDict != null && purchaseDict.ContainsKey( "productId" ) ) {
      productId = purchaseDict["productId"].ToString();      
    }

    platform = "android";
    iaptransaction = purchaseData;

    FIAPPack pack = FIAPManager.GetPackByStoreID( productId );
    if ( pack == null ) { return; }
    bool success = pack.Apply(repurchase, false);
    string currencyName = string.Empty;
    if (pack.Item == FIAPPack.Items.Gems) {
      currencyName = "Gems";
    }

    // timestamps are UTC
    string timestamp = FApp.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");

    // MAKE ANALYTICS EVENT
    PurchaseCompleteEventData purchaseEvent = new PurchaseCompleteEventData();
    purchaseEvent.Platform = platform;
    purchaseEvent.IapTransactionData = iaptransaction;
    purchaseEvent.ProductId = productId;
    purchaseEvent.Pack = pack;
    purchaseEvent.CurrencyName = currencyName;
    purchaseEvent.StoreConfirmationTime = timestamp;
    purchaseEvent.Base64Receipt = base64Receipt;
    purchaseEvent.IsProductionBuild = true;
    
    string storeItemName = string.Empty;
    List<FStoreItem> storeItems = null;

    // Takes the name of the first Gems store item whose IAPName equals the pack name. The name
    // stays empty when nothing matches or there is no Gems list.
    if (FApp.StoreManager.StoreItems.TryGetValue("Gems", out storeItems)) {
      for (int i = 0; i < storeItems.Count; i++)
      {
        if (storeItems[i].IAPName.Equals(pack.Name)) {
          storeItemName = storeItems[i].Name;
          break;
        }
      }
    }

    purchaseEvent.StoreItemName = storeItemName;

    PurchaseAttemptEvent purchaseAttempt = new PurchaseAttemptEvent();

    // Unlike the cancel path, this passes true in the first flag slot after the localized details,
    // along with the receipt and transaction data and an empty error.
    purchaseAttempt.SetData(
      purchaseEvent.CurrencyName,
      purchaseEvent.Pack.USDCost,
      purchaseEvent.Pack.ExternalCostString,
      purchaseEvent.Pack.ISOCurrencyCode,
      purchaseEvent.Pack.ItemCount,
      purchaseEvent.ProductId,
      !purchaseEvent.Pack.SinglePurchase,
      purchaseEvent.StoreConfirmationTime,
      // get localized string here, location points to the actual item intead of the iap string in english
      FLoc.GetString("StoreItem." + pack.Name + ".Details", false),
      true,
      false,
      false,
      purchaseEvent.Base64Receipt,
      purchaseEvent.IapTransactionData,
      string.Empty
    );

    purchaseAttempt.Send();

    if (success) {
      if (PurchaseCompleteEvent != null) 
        PurchaseCompleteEvent(purchaseEvent, fakePurchase);
    } else {
      if (PurchaseCanceledEvent != null) 
        PurchaseCanceledEvent(productId);
    }
  }

  /// <summary>
  /// An invalid store ID or an unknown pack returns silently with no event. Otherwise the pack's
  /// purchase is canceled, analytics are sent with empty receipt fields and the error, and
  /// PurchaseCanceledEvent fires.
  /// </summary>
  public static void PurchaseCanceled(string storeID, string error) {
    if (!FUtil.Valid(storeID)) { return; }

    FIAPPack pack = FIAPManager.GetPackByStoreID( storeID );
    if ( pack == null ) { return; }
    pack.CancelPurchase();

    string currencyName = string.Empty;
    if (pack.Item == FIAPPack.Items.Gems) {
      currencyName = "Gems";
    }

    // timestamps are UTC
    string timestamp = FApp.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");

    PurchaseAttemptEvent purchaseAttempt = new PurchaseAttemptEvent();

    purchaseAttempt.SetData(
      currencyName,
      pack.USDCost,
      pack.ExternalCostString,
      pack.ISOCurrencyCode,
      pack.ItemCount,
      storeID,
      !pack.SinglePurchase,
      timestamp,
      // get localized string here, location points to the actual item intead of the iap string in english
      FLoc.GetString("StoreItem." + pack.Name + ".Details", false),
      false,
      false,
      false,
      string.Empty,
      string.Empty,
      error
    );

    purchaseAttempt.Send();

    if (PurchaseCanceledEvent != null) 
      PurchaseCanceledEvent(storeID);
  }

  public static void RestorePurchasesComplete() {
    // Player data is saved before listeners are notified.
    FApp.PlayerData.Save(true, null);
    
    if (RestorePurchasesSucceededEvent != null) 
      RestorePurchasesSucceededEvent();
  }
  
  public static void RestorePurchasesFailed(string errorString)  {
    if (RestorePurchasesFailedEvent != null) 
      RestorePurchasesFailedEvent();
  }

  public static void ServerURLUpdated() {
  }

  /// <summary>
  /// Pending receipts are recovered by a full restore, which re-queries inventory and replays owned
  /// purchases.
  /// </summary>
  public static void ProcessPendingReceipts() {
    RestorePurchases();
  }
}
