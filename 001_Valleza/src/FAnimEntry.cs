using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One animation of an anim def: the clip's name, the type it plays for, its length in seconds,
/// whether it loops, and the tags fired on the way (each at a share of the length).
/// </summary>
public class FAnimEntry
{
    public string Name { get; protected set; }
    public int Type { get; protected set; }
    public float Length { get; protected set; }
    public bool Loop { get; protected set; }
    public List<FAnimTag> Tags = new List<FAnimTag>();

    public bool LoadXml(XmlElement root)
    {
        string type = root.GetAttrib("Type");
        if (!FUtil.Valid(type))
        {
            return false;
        }
        Type = FAnimDefManager.GetAnimTypeID(type);
        Name = root.GetAttrib("Name", type);
        Length = root.GetAttrib("Length", 1f);
        Loop = root.GetAttrib("Loop", false);
        foreach (XmlElement element in root.SelectNodes("Tag"))
        {
            FAnimTag tag = FAnimTag.CreateFromXml(element);
            if (tag != null)
            {
                Tags.Add(tag);
            }
        }
        Tags.Sort((a, b) => a.Time.CompareTo(b.Time));
        return true;
    }
}
