using System.Xml;

/// <summary>
/// One change an upgrade or a card level makes to a player: Amount added to the Stat of the
/// Target item type, kept in the player's modifiers.
/// </summary>
public class FUpgradeEffect
{
	public string Target { get; set; }
	public string Stat { get; set; }
	public float Amount { get; set; }

	public string Key {
		get { return Target + "." + Stat; }
	}

	/// <summary>
	/// Null when the element names no Stat.
	/// </summary>
	public static FUpgradeEffect CreateFromXmlNode (XmlElement root)
	{
		FUpgradeEffect effect = new FUpgradeEffect ();
		effect.Target = root.GetAttrib ("Target", string.Empty);
		effect.Stat = root.GetAttrib ("Stat", string.Empty);
		effect.Amount = root.GetAttrib ("Amount", 0f);
		if (!FUtil.Valid (effect.Stat)) {
			return null;
		}
		return effect;
	}

	/// <summary>
	/// Adds the amount to the player's modifier when apply is set, takes it off when not.
	/// </summary>
	public void ApplyPlayer (FPlayer player, bool apply)
	{
		float modifier = player.Modifiers.Get (Key);
		player.Modifiers [Key] = modifier + (apply ? Amount : -Amount);
	}

	public void UnapplyPlayer (FPlayer player)
	{
		ApplyPlayer (player, false);
	}

	public string GetApplyInfo ()
	{
		return FLoc.Format ("UpgradeEffect." + Stat, FLoc.GetString ("ItemType." + Target + ".VisibleName", false), Amount);
	}
}
