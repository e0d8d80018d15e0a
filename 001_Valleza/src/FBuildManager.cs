/*
 * Reads the buildables file into a table keyed by name and answers lookups from it. Each Buildable
 * element loads with the defense manager so its levels can hold their defenses; one without a
 * valid name is left out.
 */
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The buildables by name, read from the buildables file.
/// </summary>
public class FBuildManager
{
	protected Dictionary<string, FBuildable> mBuildables = new Dictionary<string, FBuildable> ();

	public static FBuildManager CreateFromXmlFile (string filename, FDefenseManager defenses)
	{
		XmlElement root = FUtil.LoadXmlAsset (filename);
		if (root == null) {
			// When the file gives no root element, no manager is made and the caller gets null.
			return null;
		}
		FBuildManager manager = new FBuildManager ();
		foreach (XmlElement element in root.SelectNodes ("Buildable")) {
			FBuildable buildable = new FBuildable ();
			if (buildable.LoadXml (element, defenses)) {
				// A later Buildable with the same name replaces an earlier one.
				manager.mBuildables [buildable.Name] = buildable;
			}
		}
		return manager;
	}

	public bool GetBuildable (string name, out FBuildable buildable)
	{
		buildable = mBuildables.Get (name);
		return buildable != null;
	}
}
