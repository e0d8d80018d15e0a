/*
 * Loads a named set of fonts from an XML element and picks among them by point size. LoadXML asks
 * the atlas manager for each listed font and keeps an entry with a size ratio, then sorts the
 * entries largest first. The lookup methods rely on that order to choose the nearest stored size
 * and its scale. Call LoadXML before any lookup, or the entry list is empty.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class FFontStyle
{
    public string Name = string.Empty;
    /// <summary>
    /// Kept sorted largest point size first by LoadXML, and every lookup below depends on that
    /// order.
    /// </summary>
    protected List<FFontEntry> mFontEntries = new List<FFontEntry>();

    public FFontStyle() { }

    public bool LoadXML(XmlElement root)
    {
        // A null root is the only case that returns false; fonts that fail to load are silently
        // skipped.
        if (root == null) return false;

        Name = root.GetAttrib("Name");

        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element) continue;

            XmlElement element = node as XmlElement;
            if (element.Name == "Font")
            {
                string fontName = element.GetAttrib("Name");
                int pointSize = element.GetAttrib("PointSize", -1);

                FFont font = Futile.AtlasManager.GetOrLoadFontWithNameSize(fontName, pointSize);

                if (font != null)
                {
                    // This is the requested size over the loaded font's size, for example 24 / 48
                    // = 0.5.
                    float fontResourceScaleInverse = ((float)pointSize / font.PointSize);
                    FFontEntry entry = new FFontEntry(fontName, pointSize, fontResourceScaleInverse);
                    mFontEntries.Add(entry);
                }
            }
        }

        mFontEntries.Sort(delegate(FFontEntry a, FFontEntry b)
        {
            if (a.PointSize > b.PointSize) return -1;
            if (a.PointSize < b.PointSize) return 1;
            return 0;
        });

        return true;
    }

    public void RemoveFont(string name)
    {
        List<FFontEntry> removeList = new List<FFontEntry>();

        for (int i = 0; i < mFontEntries.Count; ++i)
        {
            if (mFontEntries[i].Name == name) removeList.Add(mFontEntries[i]);
        }

        for (int i = 0; i < removeList.Count; ++i)
        {
            mFontEntries.Remove(removeList[i]);
        }
    }

    /// <summary>
    /// Picks the first entry whose size is at or below the request, or else the smallest entry.
    /// With sizes 48, 24 and 12, a request of 30 gives 24, and a request of 8 gives 12. An empty
    /// list returns null with a scale of 1.
    /// </summary>
    public FFont GetFontBySize(int pointSize, out float fontResourceScaleInverse)
    {
        fontResourceScaleInverse = 1.0f;
        bool makeFirst = false;
        for (int i = 0; i < mFontEntries.Count; ++i)
        {
            if (i == mFontEntries.Count - 1) makeFirst = true;
            if (makeFirst || mFontEntries[i].PointSize <= pointSize)
            {
                fontResourceScaleInverse = mFontEntries[i].FontResourceScaleInverse;
                return Futile.AtlasManager.GetFontWithName(mFontEntries[i].Name);
            }
        }

        return null;
    }

    /// <summary>
    /// Returns -1 when empty. With sizes 48, 24 and 12, a start of 24 gives 48. If nothing matches,
    /// it returns the largest size.
    /// </summary>
    public int GetNextLargerPointSize(int startPointSize)
    {
        if (mFontEntries.Count <= 0) return -1;

        for (int i = 1; i < mFontEntries.Count; ++i)
        {
            if (mFontEntries[i].PointSize <= startPointSize) return mFontEntries[i - 1].PointSize;
        }

        return mFontEntries[0].PointSize;
    }

    /// <summary>
    /// With sizes 48, 24 and 12, a start of 24 gives 12. If nothing matches, it returns the
    /// smallest size.
    /// </summary>
    public int GetNextSmallerPointSize(int startPointSize)
    {
        if (mFontEntries.Count <= 0) return -1;

        for (int i = mFontEntries.Count - 2; i >= 0; --i)
        {
            if (mFontEntries[i].PointSize >= startPointSize) return mFontEntries[i + 1].PointSize;
        }

        return mFontEntries[mFontEntries.Count - 1].PointSize;
    }

    public class FFontEntry
    {
        public string Name;
        public int PointSize;
        public float FontResourceScaleInverse;

        public FFontEntry(string name, int pointSize, float fontResourceScaleInverse)
        {
            Name = name;
            PointSize = pointSize;
            FontResourceScaleInverse = fontResourceScaleInverse;
        }
    }
}
