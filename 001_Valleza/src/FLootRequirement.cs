using System.Xml;

/// <summary>
/// A condition on a Require element that loot, card levels, levels and story events check; its
/// Type attribute names the kind.
/// </summary>
public abstract class FLootRequirement
{
	/// <summary>
	/// Null for a missing or unknown Type, so the requirement is skipped.
	/// </summary>
	public static FLootRequirement CreateFromXml (XmlElement root)
	{
		FLootRequirement requirement = null;
		switch (root.GetAttrib ("Type", string.Empty)) {
		case "LevelOwned":
			requirement = new FLootRequirementLevelOwned ();
			break;
		}
		if (requirement == null || !requirement.LoadXml (root)) {
			return null;
		}
		return requirement;
	}

	protected abstract bool LoadXml (XmlElement root);

	public abstract bool Evaluate (FLootContext context);

	/// <summary>
	/// What the player must do to pass, for the screens.
	/// </summary>
	public abstract string GetFailString ();
}
