/*
 * Defines analytics events for a game economy: PvP defenses, building collection, purchase
 * attempts and consumption, pack openings, hero spending and building work orders. Each class
 * derives from GenericEvent, and its SetData fills the shared analyticsRecord through helper
 * objects such as metadata, player state, node, building, item group and IAP SKU. SetData then
 * immediately records a matching DeltaDNA event from that record. Send, called afterwards, runs
 * the base send and then emits one CurrencyLedgerEvent per currency or item movement, using values
 * SetData stored in fields. SetData must therefore run before Send, or the ledger code sees only
 * the fields' initial values. Exceptions thrown while building or recording the DeltaDNA event are
 * caught inside SetData and do not reach the caller.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using DeltaDNA;
using Valleza.Analytics.Interface;
using Valleza.Analytics.Objects;

namespace Valleza.Analytics.Events{

		/// <summary>
		/// Reports the outcome of defending against a PvP attack, including what the attacker took;
		/// Send ledgers the stolen goods as losses.
		/// </summary>
		public class PvpBattleDefenseEvent : GenericEvent
        {
            /// <summary>
            /// The base event name is snake_case, while SetData records the DeltaDNA event as
            /// pvpBattleDefense; the two names are independent strings.
            /// </summary>
            public PvpBattleDefenseEvent() : base("pvp_battle_defense")
            {
            }

            private MetaDataObject mMetaData = new MetaDataObject();
			private PlayerStateObject mPlayerState = new PlayerStateObject();
			private NodeStateObject mNodeState = new NodeStateObject();
			/// <summary>
			/// Holds the stolen amounts keyed by item name; Send walks its mData to emit one
			/// negative ledger entry per item.
			/// </summary>
			private ItemGroupObject mStolenResources = new ItemGroupObject();
			/// <summary>
			/// Kept so Send can ledger the stolen recipe; it stays empty until SetData runs.
			/// </summary>
			private string mStolenRecipe = string.Empty;

            /// <summary>
            /// Fills the record and records the DeltaDNA event; it must be called before Send.
            /// </summary>
            public void SetData(string alternateKey, bool defenseWasSuccessful, Dictionary<string,int> stolenResources, string stolenRecipe)
            {
				mMetaData.SetData(analyticsRecord);
				mPlayerState.SetData(analyticsRecord);
				mNodeState.SetData(alternateKey, null, analyticsRecord);
				// The flag is stored as its string form, "True" or "False", not as a boolean.
				analyticsRecord.Add("defense_success", defenseWasSuccessful.ToString());
				mStolenResources.SetData("stolen_resources", stolenResources, analyticsRecord);
				// Stored in a field as well as the record so Send can decide whether a recipe was
				// lost.
				mStolenRecipe = stolenRecipe;
				analyticsRecord.Add("stolen_recipe", mStolenRecipe);
                
                // Any exception from building or recording the DeltaDNA event is swallowed, so the
                // analytics record is still filled when Send runs.
                try
                {
                    EventBuilder telem = new EventBuilder();
                    // Called only after every field above has been added to analyticsRecord.
                    PopulateDeltaDNAEventBuilder(telem);
                    DDNA.Instance.RecordEvent("pvpBattleDefense", telem);
                }
                catch{}
            }

			/// <summary>
			/// Emits the base event, then ledger entries for everything the defender lost.
			/// </summary>
			public override void Send()
			{
				// Call the base send.
	            base.Send();
	            
	            // Record Currency Ledger event.
				if (mStolenRecipe.Valid())
				{
					CurrencyLedgerEvent currencyLedgerEvent = new CurrencyLedgerEvent();
					// One recipe was lost, so the ledger gets a delta of -1 under the recipe's
					// name.
					currencyLedgerEvent.SetData(mStolenRecipe, string.Empty, string.Empty, -1, analyticsRecord.RecordName, -1);
					currencyLedgerEvent.Send();
				}

				// Guards against a missing item group; each entry becomes its own ledger event.
				if (mStolenResources.mData != null)
				{
					foreach (KeyValuePair<string, int> kvp in mStolenResources.mData)
					{
						CurrencyLedgerEvent currencyLedgerEvent = new CurrencyLedgerEvent();
						// Amounts are negated because they were taken from the defender: 30 stolen
						// wood becomes a delta of -30.
						currencyLedgerEvent.SetData(kvp.Key, string.Empty, string.Empty, -kvp.Value, analyticsRecord.RecordName, -1);
						currencyLedgerEvent.Send();
					}
				}
			}
        }
		
		/// <summary>
		/// Reports collecting produced items from a building; Send credits each collected item to
		/// the ledger with the building's name attached.
		/// </summary>
		public class BuildingCollectEvent : GenericEvent
        {
            public BuildingCollectEvent() : base("building_collect")
            {
            }

            private MetaDataObject mMetaData = new MetaDataObject();
			private PlayerStateObject mPlayerState = new PlayerStateObject();
			private NodeStateObject mNodeState = new NodeStateObject();
			/// <summary>
			/// Its BuildingName is read back in Send for every ledger entry.
			/// </summary>
			private BuildingObject mBuildingObject = new BuildingObject();
			private ItemGroupObject mItemGroup = new ItemGroupObject();

            public void SetData(string alternateKey, int currentCapacity, Dictionary<string,int> itemGroup)
            {
				mMetaData.SetData(analyticsRecord);
                mPlayerState.SetData(analyticsRecord);
                mNodeState.SetData(alternateKey, null, analyticsRecord);
                // The same alternate key identifies both the node and the building, and the
                // current capacity is written through the building helper.
                mBuildingObject.SetData(alternateKey, null, currentCapacity, analyticsRecord);
                mItemGroup.SetData("item_group", itemGroup, analyticsRecord);
				
                try
                {
                    EventBuilder telem = new EventBuilder();
                    PopulateDeltaDNAEventBuilder(telem);
                    DDNA.Instance.RecordEvent("buildingCollect", telem);
                }
                catch{}
            }

			public override void Send()
			{
				// Call the base send.
	            base.Send();

				// Record Currency Ledger event.
				if (mItemGroup.mData != null)
				{ 
					foreach (KeyValuePair<string, int> kvp in mItemGroup.mData)
					{
						CurrencyLedgerEvent currencyLedgerEvent = new CurrencyLedgerEvent();
						// Collected items are credited, so amounts keep their sign: collecting 12
						// stone gives a delta of +12.
						currencyLedgerEvent.SetData(kvp.Key, string.Empty, mBuildingObject.BuildingName, kvp.Value, analyticsRecord.RecordName, -1);
						currencyLedgerEvent.Send();
					}
				}
			}
        }
		
		/// <summary>
		/// Reports a store purchase attempt; besides the generic record it sends a DeltaDNA
		/// transaction on success or transactionFailed on failure. Send adds no ledger entries, so
		/// gems are ledgered only by PurchaseConsumedEvent.
		/// </summary>
		public class PurchaseAttemptEvent : GenericEvent
        {
            public PurchaseAttemptEvent() : base("purchase_attempt")
            {
            }

            private MetaDataObject mMetaData = new MetaDataObject();
            private PlayerStateObject mPlayerState = new PlayerStateObject();
			private IAPSkuObject mIAPObject = new IAPSkuObject();

            public void SetData(string currencyName, int usdCost, string pricingTier, string purchaseCurrencyCode, int quantity, string sku, bool isConsumable, string storeConfirmationTime, string displayName, bool attemptDidSucceed, bool didTryToValidate, bool didValidateSuccessfully, string iapReceipt, string iapTransactionData, string errorData)
            {
				mMetaData.SetData(analyticsRecord);
                mPlayerState.SetData(analyticsRecord);
				// The transaction id and device id are read back from the record below; both
				// lookups tolerate their absence.
				mIAPObject.SetData(currencyName, usdCost, pricingTier, purchaseCurrencyCode, quantity, sku, isConsumable, storeConfirmationTime, displayName, attemptDidSucceed, didTryToValidate, didValidateSuccessfully, iapReceipt, iapTransactionData, errorData, analyticsRecord);

                try
                {
                    Dictionary<string, object> aRecord = this.analyticsRecord.GetData();

                    string iapTransactionId = null;
                    // A missing key leaves the corresponding id null.
                    if (aRecord.ContainsKey( "iap_transaction_id" ))
                    {
                        iapTransactionId = (string) aRecord["iap_transaction_id"];
                    }

                    string deviceId = null;
                    if (aRecord.ContainsKey("device_id"))
                    {
                        deviceId = (string)aRecord["device_id"];
                    }

                    // A null or empty transaction id becomes the empty string, while the device id
                    // may stay null.
                    if (string.IsNullOrEmpty(iapTransactionId))
                    {
                        iapTransactionId = string.Empty;
                    }

                    // If this lookup yields null, the member access below throws, and the catch
                    // logs a message instead of sending anything.
                    FIAPPack aPack = FIAPManager.GetPackByStoreID(sku);
                    int virtualCurrencyAmount = aPack.ItemCount;
                    // Every pack is reported as the Gems premium currency, with the pack's item
                    // count as the amount received.
                    string virtualCurrencyName = "Gems";
                    string productType = "PREMIUM";
                    string productName = aPack.VisibleName;

                    // Price in whole cents, truncated toward zero by the cast: a cost of 2.5 gives
                    // 250.
                    int iapCents = (int)(100.0F * aPack.Cost);

                    // This branch follows the store's reported result, not server validation.
                    if (attemptDidSucceed)
                    {
                        ProductBuilder productsReceived = new ProductBuilder();
                        if (virtualCurrencyName != null)
                        {
                            Debug.Log("VIRTUAL CURRENCY PURCHASED : " + virtualCurrencyAmount + " " + virtualCurrencyName + " OF CURRENCY TYPE " + productType);
                            productsReceived.AddVirtualCurrency(virtualCurrencyName, productType, virtualCurrencyAmount);
                        }

                        // Falls back to USD when the store gave no currency code.
                        string currencyIsoCode = purchaseCurrencyCode;
                        if (string.IsNullOrEmpty(currencyIsoCode))
                        {
                            currencyIsoCode = "USD";
                        }

                        // The real-money side of the transaction, in the cents computed above.
                        ProductBuilder productsSpent = new ProductBuilder().AddRealCurrency(currencyIsoCode, iapCents);

                        {
                            EventBuilder telem = new EventBuilder();
                            EventBuilder transEvent = telem
                                        .AddParam("transactionName", "IAP - " + productName)
                                        .AddParam("transactionID", iapTransactionId)
                                        .AddParam("transactorID", deviceId)
                                        .AddParam("productID", sku)
                                        .AddParam("transactionType", "PURCHASE")
                                        .AddParam("productsReceived", productsReceived)
										.AddParam("productsSpent", productsSpent);
                            // Record fields are added to the same builder that already carries the
                            // transaction parameters.
                            PopulateDeltaDNAEventBuilder(transEvent);
                            // The transaction data goes in as the receipt and the receipt string
                            // as its signature; the server is always reported as GOOGLE.
                            transEvent.AddParam("transactionServer", "GOOGLE")
                                .AddParam("transactionReceipt", iapTransactionData)
                                .AddParam("transactionReceiptSignature", iapReceipt);

                            DDNA.Instance.RecordEvent("transaction", transEvent);
                        }
                    }
                    else
                    {
                        // A failed attempt sends only the identifying parameters plus the record,
                        // with no products received or spent.
                        EventBuilder telem = new EventBuilder();
                        EventBuilder transEvent = telem
                            .AddParam("transactionName", "IAP - " + productName)
                            .AddParam("transactionID", iapTransactionId)
                            .AddParam("transactorID", deviceId)
                            .AddParam("productID", sku);
                        PopulateDeltaDNAEventBuilder(transEvent);

                        DDNA.Instance.RecordEvent("transactionFailed", transEvent);
                    }
                }
                catch (Exception)
                {
                    Debug.Log("BAD STUFF HAPPENED WHEN TRYING TO SEND DDNA SOME TELEMETRY");
                }
            }
			
			/// <summary>
			/// Only the base send runs; currency movement is left to PurchaseConsumedEvent.
			/// </summary>
			public override void Send()
            {
				// Call the base send.
				base.Send();
                
            }
        }
		
		/// <summary>
		/// Reports that a completed purchase was consumed; gems are ledgered only when server
		/// validation succeeded.
		/// </summary>
		public class PurchaseConsumedEvent : GenericEvent
        {
			
            public PurchaseConsumedEvent() : base("purchase_consumed")
            {
            }

            private MetaDataObject mMetaData = new MetaDataObject();
            private PlayerStateObject mPlayerState = new PlayerStateObject();
			private IAPSkuObject mIAPObject = new IAPSkuObject();
			/// <summary>
			/// Stays 0 unless validation succeeded, which suppresses the gem ledger entry in Send.
			/// </summary>
			private int mGemDelta = 0;

            public void SetData(PurchaseCompleteEventData data, bool didValidateSuccessfully, string errorData )
            {
				mMetaData.SetData(analyticsRecord);
                mPlayerState.SetData(analyticsRecord);
				// Derives every SKU field from the purchase data: the pack's external cost string
				// as pricing tier, consumable as the negation of SinglePurchase, a localized
				// details string as display name, and the attempt and validation-tried flags both
				// fixed to true.
				mIAPObject.SetData(data.CurrencyName, data.Pack.USDCost, data.Pack.ExternalCostString, data.Pack.ISOCurrencyCode, data.Pack.ItemCount, data.ProductId, !data.Pack.SinglePurchase, data.StoreConfirmationTime, FLoc.GetString("StoreItem." + data.Pack.Name + ".Details", false), true, true, didValidateSuccessfully, data.Base64Receipt, data.IapTransactionData, errorData, analyticsRecord);
                if (didValidateSuccessfully)
                {
                    // A validated pack with 500 items sets the delta to 500.
                    mGemDelta = data.Pack.ItemCount;
                }

                try
                {
                    Dictionary<string, object> aRecord = this.analyticsRecord.GetData();

                    string iapTransactionId = null;
                    if (aRecord.ContainsKey( "iap_transaction_id" ))
                    {
                        iapTransactionId = (string) aRecord["iap_transaction_id"];
                    }

                    string deviceId = null;
                    if (aRecord.ContainsKey("device_id"))
                    {
                        deviceId = (string)aRecord["device_id"];
                    }

                    if (string.IsNullOrEmpty(iapTransactionId))
                    {
                        iapTransactionId = string.Empty;
                    }

                    // Unlike PurchaseAttemptEvent, the pack comes straight from the purchase data,
                    // so no store lookup by SKU is needed.
                    FIAPPack aPack = data.Pack;
                    int virtualCurrencyAmount = aPack.ItemCount;
                    string virtualCurrencyName = "Gems";
                    string productType = "PREMIUM";
                    string productName = aPack.VisibleName;

                    int iapCents = (int)(100.0F * aPack.Cost);

                    // Here the branch follows server validation, so a purchase the store accepted
                    // but the server rejected is reported as transactionFailed.
                    if ( didValidateSuccessfully )
                    {
                        ProductBuilder productsReceived = new ProductBuilder();
                        if (virtualCurrencyName != null)
                        {
                            Debug.Log("VIRTUAL CURRENCY PURCHASED, AND SERVER AGREES : " + virtualCurrencyAmount + " " + virtualCurrencyName + " OF CURRENCY TYPE " + productType);
                            productsReceived.AddVirtualCurrency(virtualCurrencyName, productType, virtualCurrencyAmount);
                        }

                        // The currency code comes from the pack rather than a caller argument,
                        // with the same USD fallback.
                        string currencyIsoCode = data.Pack.ISOCurrencyCode;
                        if (string.IsNullOrEmpty(currencyIsoCode))
                        {
                            currencyIsoCode = "USD";
                        }

                        ProductBuilder productsSpent = new ProductBuilder().AddRealCurrency(currencyIsoCode, iapCents);

                        {
                            EventBuilder telem = new EventBuilder();
                            EventBuilder transEvent = telem
                                        .AddParam("transactionName", "IAP - " + productName)
                                        .AddParam("transactionID", iapTransactionId)
                                        .AddParam("transactorID", deviceId)
                                        .AddParam("productID", data.ProductId)
                                        .AddParam("transactionType", "PURCHASE")
                                        .AddParam("productsReceived", productsReceived)
										.AddParam("productsSpent", productsSpent);
                            PopulateDeltaDNAEventBuilder(transEvent);
                            transEvent.AddParam("transactionServer", "GOOGLE")
                                .AddParam("transactionReceipt", data.IapTransactionData)
                                .AddParam("transactionReceiptSignature", data.Base64Receipt);

                            DDNA.Instance.RecordEvent("transaction", transEvent);
                        }
                    }
                    else
                    {
                        EventBuilder telem = new EventBuilder();
                        EventBuilder transEvent = telem
                            .AddParam("transactionName", "IAP - " + productName)
                            .AddParam("transactionID", iapTransactionId)
                            .AddParam("transactorID", deviceId)
                            .AddParam("productID", data.ProductId);
                        PopulateDeltaDNAEventBuilder(transEvent);

                        DDNA.Instance.RecordEvent("transactionFailed", transEvent);
                    }
                }
                catch
                {
                    // A bare catch: any exception inside the block is logged and SetData returns
                    // normally.
                    Debug.Log("BAD STUFF HAPPENED WHEN TRYING TO SEND DDNA SOME TELEMETRY");
                }
            }

			public override void Send()
			{
				// Call the base send.
	            base.Send();

				// Gems are credited once, for the validated pack amount.
				if (mGemDelta != 0)
				{
					CurrencyLedgerEvent currencyLedgerEvent = new CurrencyLedgerEvent();
					currencyLedgerEvent.SetData("Gems", string.Empty, string.Empty, mGemDelta, analyticsRecord.RecordName, -1);
					currencyLedgerEvent.Send();
				}
            }
        }
		
		/// <summary>
		/// Reports opening a pack, covering the gem change and the items received.
		/// </summary>
		public class PackOpenEvent : GenericEvent
        {
            public PackOpenEvent() : base("pack_open")
            {
            }

            private MetaDataObject mMetaData = new MetaDataObject();
            private PlayerStateObject mPlayerState = new PlayerStateObject();
			private ItemGroupObject mItemGroup = new ItemGroupObject();
			private int mGemDelta = 0;

            public void SetData(Dictionary<string, int> itemGroup, int gemDelta)
            {
				mMetaData.SetData(analyticsRecord);
                mPlayerState.SetData(analyticsRecord);
				mItemGroup.SetData("item_group", itemGroup, analyticsRecord);
				
				mGemDelta = gemDelta;
				// The gem delta is both written to the record and kept for Send.
				analyticsRecord.Add("gem_delta", gemDelta);
				
                try
                {
                    EventBuilder telem = new EventBuilder();
                    PopulateDeltaDNAEventBuilder(telem);
                    DDNA.Instance.RecordEvent("packOpen", telem);
                }
                catch{}
            }
			
			public override void Send()
			{
				// Call the base send.
	            base.Send();

				// A zero delta adds no gem entry; otherwise the caller's sign is used unchanged.
				if (mGemDelta != 0)
				{
					CurrencyLedgerEvent currencyLedgerEvent = new CurrencyLedgerEvent();
					currencyLedgerEvent.SetData("Gems", string.Empty, string.Empty, mGemDelta, analyticsRecord.RecordName, -1);
					currencyLedgerEvent.Send();
				}

				// Record Currency Ledger event.
				if (mItemGroup.mData != null)
				{
					foreach (KeyValuePair<string, int> kvp in mItemGroup.mData)
					{
						CurrencyLedgerEvent currencyLedgerEvent = new CurrencyLedgerEvent();
						// Received items are credited with their amounts as given.
						currencyLedgerEvent.SetData(kvp.Key, string.Empty, string.Empty, kvp.Value, analyticsRecord.RecordName, -1);
						currencyLedgerEvent.Send();
					}
				}
			}
        }
		
		/// <summary>
		/// Reports hero spending, with one SetData overload for a card and one for a battleground
		/// placement, plus SetCard to re-record hero state.
		/// </summary>
		public class HeroCommerceEvent : GenericEvent
        {
            public HeroCommerceEvent() : base("hero_commerce")
            {
            }

            private MetaDataObject mMetaData = new MetaDataObject();
            private PlayerStateObject mPlayerState = new PlayerStateObject();
            private HeroStateObject mHeroState = new HeroStateObject();
			private ItemGroupObject mItemGroup = new ItemGroupObject();
			/// <summary>
			/// Set by SetData; Send uses the resource id to name the ledger currency for the
			/// resource delta.
			/// </summary>
			public int mResourceId;
			public int mResourceDelta;
			public int mGemsDelta;
			
            public void SetData(FCard hero, int resourceId, int resourceDelta, int gemsDelta, Dictionary<string, int> itemGroup, FPlayer player)
            {
				mMetaData.SetData(analyticsRecord);
				// Without a hero, player and hero state are left out of the record, but the
				// metadata, costs and deltas are still filled.
				if (hero != null)
                {
	                mPlayerState.SetData(analyticsRecord);
	                mHeroState.SetData(hero, analyticsRecord, player);
            	}
                mItemGroup.SetData("cost_to_upgrade", itemGroup, analyticsRecord);
                
				mResourceId = resourceId;
				mResourceDelta = resourceDelta;
				mGemsDelta = gemsDelta;
				
				// This lookup sits outside the try, so any exception it throws reaches the caller.
				FResourceType aResourceType = FApp.ResourceManager.GetType(resourceId);
				
				// A type named Wood gives the key wood_delta; a missing type or an invalid name
				// falls back to gold_delta.
				string key = aResourceType == null || !aResourceType.Name.Valid() ? "gold_delta" : aResourceType.Name.ToLower() + "_delta";
				analyticsRecord.Add(key, mResourceDelta);
				analyticsRecord.Add("gems_delta", mGemsDelta);
				
                try
                {
                    EventBuilder telem = new EventBuilder();
                    PopulateDeltaDNAEventBuilder(telem);
                    DDNA.Instance.RecordEvent("heroCommerce", telem);
                }
                catch{}
            }

			
			/// <summary>
			/// Follows the same flow as the card overload, but hero state comes from a placement
			/// and no upgrade cost is passed.
			/// </summary>
			public void SetData(Valleza.Server.Data.FBattlegroundPlacement placement, int resourceId, int resourceDelta, int gemsDelta, FPlayer player)
			{
				mMetaData.SetData(analyticsRecord);
				if (placement != null)
				{
					mPlayerState.SetData(analyticsRecord);
					mHeroState.SetData(placement, analyticsRecord, player);
				}
				// The cost_to_upgrade field is still written, with a null group.
				mItemGroup.SetData("cost_to_upgrade", null, analyticsRecord);

				mResourceId = resourceId;
				mResourceDelta = resourceDelta;
				mGemsDelta = gemsDelta;

				FResourceType aResourceType = FApp.ResourceManager.GetType(resourceId);

				string key = aResourceType == null || !aResourceType.Name.Valid() ? "gold_delta" : aResourceType.Name.ToLower() + "_delta";
				analyticsRecord.Add(key, mResourceDelta);
				analyticsRecord.Add("gems_delta", mGemsDelta);

				try
				{
					EventBuilder telem = new EventBuilder();
					PopulateDeltaDNAEventBuilder(telem);
					DDNA.Instance.RecordEvent("heroCommerce", telem);
				}
				catch { }
			}

			/// <summary>
			/// Refreshes player and hero state on the record and records another heroCommerce
			/// DeltaDNA event, leaving deltas and item group from an earlier SetData as they were;
			/// a null hero does nothing.
			/// </summary>
			public void SetCard(FCard hero, FPlayer player)
			{
				if (hero != null)
				{
					mPlayerState.SetData(analyticsRecord);
					mHeroState.SetData(hero, analyticsRecord, player);

					try
					{
						EventBuilder telem = new EventBuilder();
						PopulateDeltaDNAEventBuilder(telem);
						DDNA.Instance.RecordEvent("heroCommerce", telem);
					}
					catch { }
				}
			}
			
			/// <summary>
			/// Ledgers upgrade costs as losses, then the resource and gem deltas with the signs the
			/// caller gave.
			/// </summary>
			public override void Send()
			{
				// Call the base send.
				base.Send();
				
				// Record Currency Ledger event.
				if (mItemGroup.mData != null)
				{
					foreach (KeyValuePair<string, int> kvp in mItemGroup.mData)
					{
						CurrencyLedgerEvent currencyLedgerEvent = new CurrencyLedgerEvent();
						// Costs are negated: 200 of an item spent becomes a delta of -200.
						currencyLedgerEvent.SetData(kvp.Key, string.Empty, string.Empty, -kvp.Value, analyticsRecord.RecordName, -1);
						currencyLedgerEvent.Send();
					}
				}

				if (mResourceDelta != 0)
				{
					FResourceType aResourceType = FApp.ResourceManager.GetType(mResourceId);
					// A missing type is ledgered as Gold; otherwise the type name is used as is,
					// not lower-cased as in the record key.
					string resourceTypeName = aResourceType == null ? "Gold" : aResourceType.Name;
					
					CurrencyLedgerEvent currencyLedgerEvent = new CurrencyLedgerEvent();
                    currencyLedgerEvent.SetData(resourceTypeName, string.Empty, string.Empty, mResourceDelta, analyticsRecord.RecordName, -1);
                    currencyLedgerEvent.Send();
				}
				
				if (mGemsDelta != 0)
				{
					CurrencyLedgerEvent currencyLedgerEvent = new CurrencyLedgerEvent();
                    currencyLedgerEvent.SetData("Gems", string.Empty, string.Empty, mGemsDelta, analyticsRecord.RecordName, -1);
                    currencyLedgerEvent.Send();
				}
            }
        }
		
		/// <summary>
		/// Reports a building work order, covering the ingredients consumed and the item crafted.
		/// </summary>
		public class BuildingWorkOrderEvent : GenericEvent
        {
            public BuildingWorkOrderEvent() : base("building_workorder")
            {
            }

            private MetaDataObject mMetaData = new MetaDataObject();
            private PlayerStateObject mPlayerState = new PlayerStateObject();
            private NodeStateObject mNodeState = new NodeStateObject();
            private ItemGroupObject mItemGroup = new ItemGroupObject();
			public string mCraftedItem = string.Empty;
			public int mQuantity = 0;

            public void SetData(string alternateKey, string craftedItem, int quantity, Dictionary<string,int> itemGroup)
            {
				mMetaData.SetData(analyticsRecord);
                mPlayerState.SetData(analyticsRecord);
                mNodeState.SetData(alternateKey, null, analyticsRecord);
                mItemGroup.SetData("item_group", itemGroup, analyticsRecord);
				analyticsRecord.Add("crafted_item", craftedItem);
				analyticsRecord.Add("crafted_item_quantity", quantity);
				// The ingredient dictionary is also written to the raw record data under recipe,
				// alongside the item_group field written by the helper.
				analyticsRecord.Data.Add("recipe", itemGroup);
				
				mCraftedItem = craftedItem;
				mQuantity = quantity;

                try
                {
                    EventBuilder telem = new EventBuilder();
                    PopulateDeltaDNAEventBuilder(telem);
                    DDNA.Instance.RecordEvent("buildingWorkOrder", telem);
                }
                catch{}
            }

			/// <summary>
			/// Only ingredients are ledgered, each as a loss; the crafted item gets no ledger entry
			/// here.
			/// </summary>
			public override void Send()
			{
				// Call the base send.
	            base.Send();

				// Record Currency Ledger event.
				if (mItemGroup.mData != null)
				{
					foreach (KeyValuePair<string, int> kvp in mItemGroup.mData)
					{
						CurrencyLedgerEvent currencyLedgerEvent = new CurrencyLedgerEvent();
						// An ingredient map holding 3 iron becomes one ledger entry with a delta
						// of -3.
						currencyLedgerEvent.SetData(kvp.Key, string.Empty, string.Empty, -kvp.Value, analyticsRecord.RecordName, -1);
						currencyLedgerEvent.Send();
					}
				}
			}
        }
		
	}
