using System.Xml;

/// <summary>
/// Passes once the player's data holds as many wins of the named level as owning it takes.
/// </summary>
public class FLootRequirementLevelOwned : FLootRequirement
{
	public string LevelName { get; set; }

	protected override bool LoadXml (XmlElement root)
	{
		LevelName = root.GetAttrib ("Level");
		return FUtil.Valid (LevelName);
	}

	public override bool Evaluate (FLootContext context)
	{
		FCampaignLevel level = FApp.CampaignManager.GetLevel (LevelName);
		return level != null && FApp.PlayerData.GetLevelWins (LevelName) >= level.WinsToOwn;
	}

	public override string GetFailString ()
	{
		FCampaignLevel level = FApp.CampaignManager.GetLevel (LevelName);
		return FLoc.Format ("Require.LevelOwned", level == null ? LevelName : level.VisibleName (FWorld.MapSubtype.None));
	}
}
