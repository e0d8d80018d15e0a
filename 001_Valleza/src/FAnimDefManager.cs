using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The anim defs of Data/AnimDefs, by name, and the IDs of the animation type names.
/// </summary>
public static class FAnimDefManager
{
    private static Dictionary<string, FAnimDef> mAnimDefs = new Dictionary<string, FAnimDef>();
    private static List<string> mAnimTypeNames = new List<string>(FAnimType.Names);

    public static bool Init()
    {
        mAnimDefs.Clear();
        XmlElement root = FUtil.LoadXmlAsset("Data/AnimDefs");
        if (root == null)
        {
            return false;
        }
        foreach (XmlElement element in root.SelectNodes("AnimDef"))
        {
            FAnimDef def = new FAnimDef();
            if (def.LoadXml(element))
            {
                mAnimDefs[def.Name] = def;
            }
        }
        return true;
    }

    public static FAnimDef GetAnimDef(string name)
    {
        FAnimDef def;
        if (name != null && mAnimDefs.TryGetValue(name, out def))
        {
            return def;
        }
        return null;
    }

    /// <summary>
    /// The ID of the type name, given on its first mention.
    /// </summary>
    public static int GetAnimTypeID(string name)
    {
        int id = mAnimTypeNames.IndexOf(name);
        if (id < 0)
        {
            id = mAnimTypeNames.Count;
            mAnimTypeNames.Add(name);
        }
        return id;
    }

    public static string GetAnimTypeName(int id)
    {
        return id >= 0 && id < mAnimTypeNames.Count ? mAnimTypeNames[id] : null;
    }
}
