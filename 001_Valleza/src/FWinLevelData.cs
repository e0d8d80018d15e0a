using System.Xml;

/// <summary>
/// One win tier of a campaign level (or its FVP variant): the level file played and the loot
/// tables for winning and losing it, defined inline and named after the level and the file.
/// </summary>
public class FWinLevelData
{
	public string Filename { get; set; }
	public bool IsFVP { get; set; }
	public string WinLootTableName { get; set; }
	public string LossLootTableName { get; set; }

	/// <summary>
	/// Null when the element names no Filename.
	/// </summary>
	public static FWinLevelData CreateFromXml (XmlElement root, FCampaignLevel level)
	{
		FWinLevelData data = new FWinLevelData ();
		data.Filename = root.GetAttrib ("Filename", string.Empty);
		if (!FUtil.Valid (data.Filename)) {
			return null;
		}
		data.IsFVP = root.GetAttrib ("FVP", false);
		string prefix = (level != null ? level.AlternateKey : string.Empty) + data.Filename;
		foreach (XmlNode node in root.ChildNodes) {
			if (node.Name == "WinLootTable") {
				data.WinLootTableName = FLootTableManager.LoadWinLootTable (node, prefix + "WinLoot");
			} else if (node.Name == "LossLootTable") {
				data.LossLootTableName = FLootTableManager.LoadWinLootTable (node, prefix + "LossLoot");
			}
		}
		return data;
	}
}
