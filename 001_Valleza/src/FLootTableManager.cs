using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The loot tables by name: those of the loot tables file and those that levels define inline.
/// </summary>
public class FLootTableManager
{
	protected static Dictionary<string, FLootTable> mTables = new Dictionary<string, FLootTable> ();

	public static FLootTableManager CreateFromXmlFile (string filename)
	{
		XmlElement root = FUtil.LoadXmlAsset (filename);
		if (root == null) {
			return null;
		}
		foreach (XmlElement element in root.SelectNodes ("LootTable")) {
			LoadWinLootTable (element, element.GetAttrib ("Name", string.Empty));
		}
		return new FLootTableManager ();
	}

	/// <summary>
	/// Registers the table of the element under the name, replacing one of that name, and returns
	/// the name.
	/// </summary>
	public static string LoadWinLootTable (XmlNode node, string name)
	{
		XmlElement element = node as XmlElement;
		FLootTable table = new FLootTable ();
		table.Name = name;
		table.LoadXml (element);
		mTables [name] = table;
		return name;
	}

	public FLootTable GetLootTable (string name)
	{
		return mTables.Get (name);
	}

	/// <summary>
	/// Gives won loot to the player's data, when the context's player is the human one (or none is
	/// named).
	/// </summary>
	public void ApplyWinLoot (FLootContext context, Valleza.Server.Data.FMatchLootCollection loot)
	{
		if (context.Player == null || context.Player.IsHuman) {
			FApp.PlayerData.ApplyMatchLoot (loot);
		}
	}
}
