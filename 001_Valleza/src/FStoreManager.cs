/*
 * Builds the store from an XML asset: each child element of the root is a category, and its child
 * elements become store items, kept in file order under the category's Name attribute.
 */
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The game's store: its items by category, read from the definitions.
/// </summary>
public class FStoreManager
{
	public Dictionary<string, List<FStoreItem>> StoreItems = new Dictionary<string, List<FStoreItem>> ();

	public static FStoreManager CreateFromXmlFile (string assetName)
	{
		FStoreManager manager = new FStoreManager ();
		XmlElement root = FUtil.LoadXmlAsset (assetName);
		foreach (XmlElement category in root.Elements ()) {
			List<FStoreItem> items = new List<FStoreItem> ();
			foreach (XmlElement element in category.Elements ()) {
				items.Add (FStoreItem.CreateFromXml (element));
			}
			// The indexer overwrites, so a later category with the same name replaces the earlier
			// list instead of merging with it.
			manager.StoreItems [category.GetAttrib ("Name")] = items;
		}
		return manager;
	}
}
