using System.Xml;

/// <summary>
/// A pack that the player buys in the app store: what it gives, its store ID and its price in US cents,
/// and the price in the player's currency once the store has given it.
/// </summary>
public class FIAPPack
{
	public enum Items
	{
		Gems
	}

	public string Name { get; protected set; }

	public string StoreID { get; protected set; }

	public Items Item { get; protected set; }

	public int ItemCount { get; protected set; }

	/// <summary>
	/// A pack that is bought once and kept, rather than consumed.
	/// </summary>
	public bool SinglePurchase { get; protected set; }

	public int USDCost { get; protected set; }

	public float Cost { get; set; }

	public string ExternalCostString { get; set; }

	public bool ExternalCostLoaded { get; set; }

	public string ISOCurrencyCode { get; set; }

	/// <summary>
	/// True when the store cancelled the last purchase of this pack.
	/// </summary>
	public bool PurchaseCanceled { get; protected set; }

	protected string mVisibleName;

	public string VisibleName
	{
		get { return FLoc.GetString (mVisibleName, false); }
	}

	public static FIAPPack CreateFromXml (XmlElement element)
	{
		FIAPPack pack = new FIAPPack ();
		pack.Name = element.GetAttrib ("Name");
		pack.StoreID = element.GetAttrib ("StoreID");
		pack.Item = element.GetAttrib ("Item", Items.Gems);
		pack.ItemCount = element.GetAttrib ("ItemCount", 0);
		pack.SinglePurchase = element.GetAttrib ("SinglePurchase", false);
		pack.USDCost = element.GetAttrib ("USDCost", 0);
		pack.Cost = pack.USDCost / 100f;
		pack.ISOCurrencyCode = "USD";
		pack.ExternalCostString = "$" + pack.Cost.ToString ("0.00", System.Globalization.CultureInfo.InvariantCulture);
		pack.mVisibleName = element.GetAttrib ("VisibleName", pack.Name);
		return pack;
	}

	/// <summary>
	/// Gives the player what the pack holds and queues the player's data to be saved. A pack bought once
	/// gives nothing again: bought anew it fails, restored (repurchase) it succeeds.
	/// The HUD shows no reward here, whatever showReward says.
	/// </summary>
	public bool Apply (bool repurchase, bool showReward)
	{
		PurchaseCanceled = false;
		FPlayerData player = FApp.PlayerData;
		if (SinglePurchase) {
			if (player.HasPurchasedNonConsumableIAP (Name)) {
				return repurchase;
			}
			player.NonConsumableIAPsPurchased.Add (Name);
		}
		if (Item == Items.Gems) {
			player.Resources.AdjustAmount (FApp.ResourceManager.ResourceIDs.Gems, ItemCount);
		}
		player.Save (false);
		return true;
	}

	public void CancelPurchase ()
	{
		PurchaseCanceled = true;
	}
}
