/*
 * Loads an upgrade from an XML element and applies it. LoadXml reads the name, the localized
 * visible name, the visual and the effects. Unlock and MakeOwned record the upgrade by name in the
 * player's data, and Apply runs each effect on a player.
 */
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// An upgrade the player can unlock and own, read from the upgrades file, with the effects it
/// has on a player.
/// </summary>
public class FUpgrade
{
	public string Name { get; set; }
	public string VisibleName { get; set; }
	public FVisualDefinition VisualDefinition { get; set; }
	public List<FUpgradeEffect> Effects = new List<FUpgradeEffect> ();

	public bool LoadXml (XmlElement root)
	{
		Name = root.GetAttrib ("Name", string.Empty);
		// A missing or invalid Name rejects the whole element, and nothing else is read.
		if (!FUtil.Valid (Name)) {
			return false;
		}
		VisibleName = FLoc.GetString ("Upgrade." + Name + ".VisibleName", false);
		// An empty visual is set first, so an element with no Visual child still has one.
		VisualDefinition = new FVisualDefinition ();
		foreach (XmlNode node in root.ChildNodes) {
			XmlElement element = node as XmlElement;
			if (element == null) {
				continue;
			}
			if (element.Name == "Visual") {
				VisualDefinition = FVisualDefinition.CreateFromXmlNode (element);
			} else if (element.Name == "Effect") {
				FUpgradeEffect effect = FUpgradeEffect.CreateFromXmlNode (element);
				if (effect != null) {
					Effects.Add (effect);
				}
			}
		}
		return true;
	}

	public void Unlock (FPlayerData playerData)
	{
		playerData.UnlockUpgrade (Name);
	}

	public void MakeOwned (FPlayerData playerData)
	{
		playerData.OwnUpgrade (Name);
	}

	public void Apply (FPlayer player)
	{
		foreach (FUpgradeEffect effect in Effects) {
			effect.ApplyPlayer (player, true);
		}
	}
}
