/*
 * Builds one player-level record from an XML element, reading its XP threshold and win-loot table
 * name, with 0 and an empty string when attributes are absent.
 */
using System.Xml;

//-----------------------------------------------
// Experience threshold and win loot for one player level
//-----------------------------------------------
public class FPlayerLevelInfo
{
	public FPlayerLevelInfo()
	{
	}

	public int XP { get; set; }
	public string WinLoot { get; set; }

	public static FPlayerLevelInfo CreateFromXml(XmlElement root)
	{
		FPlayerLevelInfo info = new FPlayerLevelInfo();
		info.XP = root.GetAttrib("XP", 0);
		info.WinLoot = root.GetAttrib("WinLoot", string.Empty);
		return info;
	}
}
