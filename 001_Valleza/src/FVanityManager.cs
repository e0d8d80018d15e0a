using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The vanity item types, read from the vanity file: each one the look a player may own for a base
/// item type.
/// </summary>
public class FVanityManager
{
	protected Dictionary<string, string> mBaseTypes = new Dictionary<string, string> ();

	public static FVanityManager CreateFromXmlFile (string filename)
	{
		XmlElement root = FUtil.LoadXmlAsset (filename);
		if (root == null) {
			return null;
		}
		FVanityManager manager = new FVanityManager ();
		foreach (XmlElement element in root.SelectNodes ("Vanity")) {
			manager.mBaseTypes [element.GetAttrib ("Name", string.Empty)] = element.GetAttrib ("Base", string.Empty);
		}
		return manager;
	}

	/// <summary>
	/// The first of the player's vanity items that is a look for the item type, else the item
	/// type itself.
	/// </summary>
	public FItemType CheckVanity (List<string> vanityInfo, FItemType itemType)
	{
		if (vanityInfo == null || itemType == null) {
			return itemType;
		}
		foreach (string vanity in vanityInfo) {
			FItemType vanityType = FApp.ItemTypeManager.GetDefaultType (vanity);
			if (vanityType != null && mBaseTypes.Get (vanity) == itemType.Name) {
				return vanityType;
			}
		}
		return itemType;
	}
}
