using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The upgrades, read from the upgrades file, and the player that the owned ones apply to.
/// </summary>
public class FUpgradeManager
{
	protected Dictionary<string, FUpgrade> mUpgrades = new Dictionary<string, FUpgrade> ();

	public Dictionary<string, FUpgrade> Upgrades {
		get { return mUpgrades; }
	}

	/// <summary>
	/// The human player as the owned upgrades make it, rebuilt by ApplyOwnedUpgrades.
	/// </summary>
	public FPlayer UpgradedPlayer { get; protected set; }

	public static FUpgradeManager CreateFromXmlFile (string filename)
	{
		XmlElement root = FUtil.LoadXmlAsset (filename);
		if (root == null) {
			return null;
		}
		FUpgradeManager manager = new FUpgradeManager ();
		foreach (XmlElement element in root.SelectNodes ("Upgrade")) {
			FUpgrade upgrade = new FUpgrade ();
			if (upgrade.LoadXml (element)) {
				manager.mUpgrades [upgrade.Name] = upgrade;
			}
		}
		return manager;
	}

	public FUpgrade GetUpgrade (string name)
	{
		return mUpgrades.Get (name);
	}

	/// <summary>
	/// Drops the upgrades applied so far.
	/// </summary>
	public void Reset ()
	{
		UpgradedPlayer = new FPlayer ();
		UpgradedPlayer.Type = FPlayer.Types.Human;
	}

	public void ApplyOwnedUpgrades (FPlayerData playerData)
	{
		Reset ();
		foreach (FUpgrade upgrade in mUpgrades.Values) {
			if (playerData.IsUpgradeOwned (upgrade.Name)) {
				upgrade.Apply (UpgradedPlayer);
			}
		}
	}
}
