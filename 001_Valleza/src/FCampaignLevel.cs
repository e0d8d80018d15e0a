using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A campaign level: its definition in the campaign file and its own file in Data/Levels, with the
/// names the player sees.
/// </summary>
public class FCampaignLevel : FCampaignLevelBase
{
	public const string cLevelFolder = "Data/Levels/";

	/// <summary>
	/// The level's story, in sets that the territory chooses from.
	/// </summary>
	public List<FStoryEventSet> StoryEventSets = new List<FStoryEventSet> ();

	/// <summary>
	/// What the game-over page tells of a win on the level; empty when the strings have nothing.
	/// </summary>
	public string VictoryText (FWorld.MapSubtype mapType)
	{
		return FLoc.GetStringOrNull ("Level." + GetFilename (mapType) + ".Victory") ?? string.Empty;
	}

	public string DefeatText (FWorld.MapSubtype mapType)
	{
		return FLoc.GetStringOrNull ("Level." + GetFilename (mapType) + ".Defeat") ?? string.Empty;
	}

	/// <summary>
	/// The file of the FVP variant when there is one and it is asked for, else the level's own.
	/// </summary>
	public override string GetFilename (FWorld.MapSubtype mapType = FWorld.MapSubtype.None)
	{
		if (mapType == FWorld.MapSubtype.FVP && mFVPWinLevelData != null) {
			return mFVPWinLevelData.Filename;
		}
		return mFilename;
	}

	protected override bool LoadLevel (string filename = "")
	{
		XmlElement root = FUtil.LoadXmlAsset (cLevelFolder + filename);
		if (root == null) {
			return false;
		}
		return LoadLevelXml (root);
	}

	public string VisibleName (FWorld.MapSubtype mapType)
	{
		return FLoc.GetString ("Level." + GetFilename (mapType) + ".VisibleName");
	}
}
