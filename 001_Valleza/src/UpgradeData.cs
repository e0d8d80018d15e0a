/// <summary>
/// An upgrade a player may build on an owned territory; -1 values and an empty loot table take
/// the campaign's defaults when the level finishes loading.
/// </summary>
public class UpgradeData
{
	public string UID { get; set; }
	public string DisplayName { get; set; }
	public int Cost { get; set; }
	public int CraftTimeInSeconds { get; set; }
	public string LootTable { get; set; }
	public int MaxAmount { get; set; }
	public LevelUpgradeType Type { get; set; }
}
