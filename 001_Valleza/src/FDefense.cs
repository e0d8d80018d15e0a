using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A kind of defense, read from the defenses file: for each level from 0, its build time and how
/// much more of its resource the player may store.
/// </summary>
public class FDefense
{
	protected List<int> mBuildTimes = new List<int> ();
	protected List<int> mStorage = new List<int> ();

	public string Name { get; set; }
	public string DefenseType { get; set; }
	public string StorageResource { get; set; }

	public bool LoadXml (XmlElement root)
	{
		Name = root.GetAttrib ("Name", string.Empty);
		DefenseType = root.GetAttrib ("DefenseType", string.Empty);
		StorageResource = root.GetAttrib ("StorageResource", string.Empty);
		foreach (XmlElement level in root.SelectNodes ("Level")) {
			mBuildTimes.Add (level.GetAttrib ("BuildTime", 0));
			mStorage.Add (level.GetAttrib ("Storage", 0));
		}
		return FUtil.Valid (Name);
	}

	/// <summary>
	/// Seconds to build the level; false past the last level.
	/// </summary>
	public bool GetBuildTime (int level, out int seconds)
	{
		seconds = 0;
		if (level < 0 || level >= mBuildTimes.Count) {
			return false;
		}
		seconds = mBuildTimes [level];
		return true;
	}

	public bool GetStorageAdjustment (int level, out int storage, out string resourceName)
	{
		storage = 0;
		resourceName = StorageResource;
		if (level < 0 || level >= mStorage.Count) {
			return false;
		}
		storage = mStorage [level];
		return true;
	}
}
