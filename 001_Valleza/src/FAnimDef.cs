using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The animations a model has, by type; a type may have several, of which one is picked.
/// </summary>
public class FAnimDef
{
    public string Name { get; protected set; }
    public List<FAnimEntry> Entries = new List<FAnimEntry>();

    public bool LoadXml(XmlElement root)
    {
        Name = root.GetAttrib("Name");
        if (!FUtil.Valid(Name))
        {
            return false;
        }
        foreach (XmlElement element in root.SelectNodes("Anim"))
        {
            FAnimEntry entry = new FAnimEntry();
            if (entry.LoadXml(element))
            {
                Entries.Add(entry);
            }
        }
        return true;
    }

    public FAnimEntry SelectForType(int animType)
    {
        return SelectForType(animType, -1);
    }

    /// <summary>
    /// The index-th animation of the type, or a random one of them for a negative index; null when
    /// there is none.
    /// </summary>
    public FAnimEntry SelectForType(int animType, int index)
    {
        List<FAnimEntry> entries = Entries.FindAll(e => e.Type == animType);
        if (entries.Count == 0)
        {
            return null;
        }
        if (index >= 0)
        {
            return index < entries.Count ? entries[index] : null;
        }
        return entries[FRandom.Generic.RangeIntExclusive(0, entries.Count)];
    }
}
