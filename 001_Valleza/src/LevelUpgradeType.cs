/// <summary>
/// The kinds of territory upgrade.
/// </summary>
public enum LevelUpgradeType
{
	GoldMine,
	Smith
}
