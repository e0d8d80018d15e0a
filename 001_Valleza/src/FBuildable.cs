using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A kind of building, read from the buildables file: its building type, the resource it stores
/// and, for each level from 0, how much of it is stored and which defenses stand there.
/// </summary>
public class FBuildable
{
	/// <summary>
	/// A defense that stands on a level of the building.
	/// </summary>
	public class LevelDefense
	{
		public string Name { get; set; }
		public FDefense Defense { get; set; }
	}

	/// <summary>
	/// A research a guild can make in the building, in tiers; a tier's potion lasts Duration seconds.
	/// </summary>
	public class BuildingResearch
	{
		public class Tier
		{
			public float Duration { get; set; }
		}

		public string Name { get; set; }
		public List<Tier> Tiers { get; set; }
	}

	protected List<int> mGlobalStorage = new List<int> ();
	protected List<List<LevelDefense>> mDefenses = new List<List<LevelDefense>> ();

	public string Name { get; set; }
	public string BuildingType { get; set; }
	public string ResourceType { get; set; }
	public string Icon { get; set; }

	/// <summary>
	/// The rating a battleground of the building shows before one is worked out from its defenses.
	/// </summary>
	public int DefaultBattlegroundScore { get; set; }

	public bool LoadXml (XmlElement root, FDefenseManager defenses)
	{
		Name = root.GetAttrib ("Name", string.Empty);
		BuildingType = root.GetAttrib ("BuildingType", string.Empty);
		ResourceType = root.GetAttrib ("ResourceType", string.Empty);
		Icon = root.GetAttrib ("Icon", string.Empty);
		DefaultBattlegroundScore = root.GetAttrib ("DefaultBattlegroundScore", 0);
		foreach (XmlElement level in root.SelectNodes ("Level")) {
			mGlobalStorage.Add (level.GetAttrib ("Storage", 0));
			List<LevelDefense> levelDefenses = new List<LevelDefense> ();
			foreach (XmlElement element in level.SelectNodes ("Defense")) {
				LevelDefense defense = new LevelDefense ();
				defense.Name = element.GetAttrib ("Name", string.Empty);
				FDefense found = null;
				defenses.GetDefense (defense.Name, out found);
				defense.Defense = found;
				levelDefenses.Add (defense);
			}
			mDefenses.Add (levelDefenses);
		}
		return FUtil.Valid (Name);
	}

	/// <summary>
	/// The defenses on the level; none past the last level.
	/// </summary>
	public List<LevelDefense> GetDefenses (int level)
	{
		if (level < 0 || level >= mDefenses.Count) {
			return new List<LevelDefense> ();
		}
		return mDefenses [level];
	}

	/// <summary>
	/// False, with storage 0, past the last level.
	/// </summary>
	public bool GetGlobalStorage (int level, out int storage)
	{
		storage = 0;
		if (level < 0 || level >= mGlobalStorage.Count) {
			return false;
		}
		storage = mGlobalStorage [level];
		return true;
	}

	public string GetIcon ()
	{
		return Icon;
	}
}
