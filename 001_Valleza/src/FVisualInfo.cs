/*
 * Holds display settings for a card visual (type, size, vertical offset, rotation and animation
 * name), built either from the static defaults or from a VisualInfo XML element whose missing
 * attributes fall back to those defaults.
 */
using System;
using System.Xml;
using UnityEngine;

public class FVisualInfo
{
    /// <summary>
    /// Public, static and writable, so changing them alters the defaults of every FVisualInfo
    /// created afterwards.
    /// </summary>
    public static float cSizeX = 150,
        cSizeY = 150,
        cYOffset = -0.23f,
        cRotation = 0;

    public static string cAnimation = "Idle";

    // types of visuals
    public enum VisualInfoTypes
    {
        Display = 0,
        DetailedDisplay
    }

    public FVisualInfo()
    {
        Type = VisualInfoTypes.Display;
        Size = new Vector2(cSizeX, cSizeY);
        YOffset = cYOffset;
        Rotation = cRotation;
        Animation = cAnimation;
    }

    #region Properties
    public VisualInfoTypes Type
    {
        get;
        set;
    }

    public Vector2 Size
    {
        get;
        set;
    }

    public float YOffset
    {
        get;
        set;
    }

    public float Rotation
    {
        get;
        set;
    }

    public string Animation
    {
        get;
        set;
    }
    #endregion

    public static FVisualInfo CreateFromXmlNode(XmlElement root)
    {
        FVisualInfo info = new FVisualInfo();

        string typeString = root.GetAttrib("Type", VisualInfoTypes.Display.ToString());
        VisualInfoTypes type = VisualInfoTypes.Display;
        // An unrecognized Type string falls back to Display, so FCard stores such an entry as its
        // main visual.
        if (!FUtil.EnumTryParse<VisualInfoTypes>(typeString, ref type))
        {
            type = VisualInfoTypes.Display;
        }
        info.Type = type;

        float sizeX = root.GetAttrib("SizeX", cSizeX);
        float sizeY = root.GetAttrib("SizeY", cSizeY);
        info.Size = new Vector2(sizeX, sizeY);

        info.YOffset = root.GetAttrib("YOffset", cYOffset);
        info.Rotation = root.GetAttrib("Rotation", cRotation);
        info.Animation = root.GetAttrib("Animation", cAnimation);

        return info;
    }
}
