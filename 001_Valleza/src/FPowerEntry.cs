using System.Xml;

/// <summary>
/// One power of an item type: what it does, the tool item type it does it with, and the type of
/// squad it may be used on (any, when empty).
/// </summary>
public class FPowerEntry
{
    public enum Actions
    {
        None,
        Attack,
        Heal,
        Collect,
        Shield,
        Charge,
    }

    public string Name { get; protected set; }
    public Actions Action { get; protected set; }
    public string Tool { get; protected set; }
    public string TargetType { get; protected set; }

    public bool LoadXml(XmlElement root)
    {
        Actions action = Actions.None;
        if (!FUtil.EnumTryParse(root.GetAttrib("Action"), ref action))
        {
            return false;
        }
        Action = action;
        Name = root.GetAttrib("Name", action.ToString());
        Tool = root.GetAttrib("Tool", string.Empty);
        TargetType = root.GetAttrib("TargetType", string.Empty);
        return true;
    }

    /// <summary>
    /// The tool as the player has it, so the player's own version of the type is used when there is one.
    /// </summary>
    public FItemType GetToolType(FPlayer player)
    {
        if (player == null)
        {
            return FApp.ItemTypeManager.GetDefaultType(Tool);
        }
        return player.GetItemType(Tool, true);
    }

    /// <summary>
    /// True when the power may be used on the target type; an empty TargetType takes any target.
    /// </summary>
    public bool CanTarget(FItemType target)
    {
        if (!FUtil.Valid(TargetType) || target == null)
        {
            return true;
        }
        return target.Name == TargetType || target.IsType(TargetType);
    }
}
