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
		foreach (XmlElement element in root.SelectNodes ("StoryEventSet")) {
			FStoryEventSet set = new FStoryEventSet ();
			set.LoadXml (element);
			StoryEventSets.Add (set);
		}
		return LoadLevelXml (root);
	}

	public string VisibleName (FWorld.MapSubtype mapType)
	{
		return FLoc.GetString ("Level." + GetFilename (mapType) + ".VisibleName");
	}

	/// <summary>
	/// The player owns the level once it has won it WinsToOwn times.
	/// </summary>
	public bool Owned {
		get { return FApp.PlayerData.GetLevelWins (AlternateKey) >= WinsToOwn; }
	}

	/// <summary>
	/// Another player holds the level, as the server tells.
	/// </summary>
	public bool Occupied {
		get { return Valleza.Server.FServer.Player != null && Valleza.Server.FServer.Player.GetLevelOccupier (AlternateKey) != null; }
	}

	public string IntroText (FWorld.MapSubtype mapType)
	{
		return FLoc.GetString ("Level." + GetFilename (mapType) + ".Intro", false);
	}

	/// <summary>
	/// What the player must still do before the level unlocks: the fail text of each requirement
	/// it does not pass, a line each.
	/// </summary>
	public string GetLockedDetails (FPlayer player)
	{
		string details = string.Empty;
		foreach (FLootRequirement requirement in mRequirements) {
			if (!requirement.Evaluate (new FLootContext (player))) {
				details += requirement.GetFailString () + "\n";
			}
		}
		return details;
	}

	/// <summary>
	/// The castle level from which the level unlocks, at or above the one given; no level names
	/// one here, so it is int.MaxValue and the territory shows the levels to own instead.
	/// </summary>
	public bool UnlocksAt (int fromCastleLevel, out int castleLevel)
	{
		castleLevel = int.MaxValue;
		return false;
	}
}
