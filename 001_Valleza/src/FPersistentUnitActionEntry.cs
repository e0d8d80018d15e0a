using System.Xml;

/// <summary>
/// A unit action that a unit type runs from its first update on, beside its other actions, with
/// the tool it uses and its duration (none when zero or less).
/// </summary>
public class FPersistentUnitActionEntry
{
    public FUnitAction.Types ActionType { get; protected set; }
    public float Duration { get; protected set; }
    public string Tool { get; protected set; }

    public bool LoadXml(XmlElement root)
    {
        FUnitAction.Types type = FUnitAction.Types.None;
        if (!FUtil.EnumTryParse(root.GetAttrib("Type"), ref type))
        {
            return false;
        }
        ActionType = type;
        Duration = root.GetAttrib("Duration", -1f);
        Tool = root.GetAttrib("Tool", string.Empty);
        return true;
    }

    public FItemType GetToolType(FPlayer player)
    {
        if (player == null)
        {
            return FApp.ItemTypeManager.GetDefaultType(Tool);
        }
        return player.GetItemType(Tool, true);
    }
}
