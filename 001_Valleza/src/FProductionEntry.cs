using System.Xml;

/// <summary>
/// A loot table that a squad type produces on its own, every Frequency seconds.
/// </summary>
public class FProductionEntry
{
    public string LootTable { get; protected set; }
    public int Frequency { get; protected set; }

    public bool LoadXml(XmlElement root)
    {
        LootTable = root.GetAttrib("LootTable", string.Empty);
        Frequency = root.GetAttrib("Frequency", 0);
        return FUtil.Valid(LootTable);
    }
}
