/*
 * Loads the store packs from an XML asset into two static maps, one keyed by pack name and one by
 * store ID, and answers lookups from them. Init must run before any lookup finds a pack, and each
 * call rebuilds both maps from scratch.
 */
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The packs sold in the app store, read from the definitions, found by name and by store ID.
/// </summary>
public static class FIAPManager
{
	static Dictionary<string, FIAPPack> mPacks = new Dictionary<string, FIAPPack> ();
	static Dictionary<string, FIAPPack> mStoreIDMap = new Dictionary<string, FIAPPack> ();

	public static Dictionary<string, FIAPPack> Packs
	{
		get { return mPacks; }
	}

	public static Dictionary<string, FIAPPack> StoreIDMap
	{
		get { return mStoreIDMap; }
	}

	public static void Init (string assetName)
	{
		mPacks.Clear ();
		mStoreIDMap.Clear ();
		XmlElement root = FUtil.LoadXmlAsset (assetName);
		foreach (XmlElement element in root.Elements ()) {
			FIAPPack pack = FIAPPack.CreateFromXml (element);
			mPacks [pack.Name] = pack;
			// A pack with no store ID can be found only by name. A later element with the same
			// name or store ID replaces the earlier entry.
			if (!string.IsNullOrEmpty (pack.StoreID)) {
				mStoreIDMap [pack.StoreID] = pack;
			}
		}
	}

	public static FIAPPack GetPack (string name)
	{
		FIAPPack pack;
		// An unknown name leaves pack null, so callers get null rather than an exception.
		mPacks.TryGetValue (name, out pack);
		return pack;
	}

	public static FIAPPack GetPackByStoreID (string storeID)
	{
		FIAPPack pack;
		mStoreIDMap.TryGetValue (storeID, out pack);
		return pack;
	}
}
