/*
 * Reads each Defense element of an XML asset into an FDefense and keeps those whose name is valid,
 * keyed by that name, for GetDefense to look up.
 */
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The defenses by name, read from the defenses file.
/// </summary>
public class FDefenseManager
{
	protected Dictionary<string, FDefense> mDefenses = new Dictionary<string, FDefense> ();

	public static FDefenseManager CreateFromXmlFile (string filename)
	{
		XmlElement root = FUtil.LoadXmlAsset (filename);
		if (root == null) {
			return null;
		}
		FDefenseManager manager = new FDefenseManager ();
		foreach (XmlElement element in root.SelectNodes ("Defense")) {
			FDefense defense = new FDefense ();
			if (defense.LoadXml (element)) {
				// A later defense with the same name replaces the earlier one.
				manager.mDefenses [defense.Name] = defense;
			}
		}
		return manager;
	}

	public bool GetDefense (string name, out FDefense defense)
	{
		defense = mDefenses.Get (name);
		return defense != null;
	}
}
