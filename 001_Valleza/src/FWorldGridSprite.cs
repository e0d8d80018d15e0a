/*
 * Places one sprite on the world map grid from XML. ParseXmlAttributes needs an FWorldMap parent
 * and a Sprite attribute. It turns the GX/GY grid cell into the centre of that cell, shifts it by
 * the map's grid origin and applies optional mirroring. It then pins the node's left and bottom
 * sides there with size constraints.
 */
using System.Xml;
using UnityEngine;

public class FWorldGridSprite : FNode
{
    protected FSprite mBackground;

    public FWorldGridSprite() : base("WorldGridSprite")
    {
    }

    public override float Width { get; set; }
    public override float Height { get; set; }

    /// <summary>
    /// On later calls the existing sprite swaps its image in place, so the background becomes a
    /// child only once.
    /// </summary>
    public void SetBackground(string background, float width, float height)
    {
        bool addChild = true;
        if (mBackground == null)
        {
            mBackground = new FSprite(background);
        }
        else
        {
            mBackground.SetSprite(background);
            addChild = false;
        }
        mBackground.Width = width;
        mBackground.Height = height;
        if (addChild)
        {
            AddChild(mBackground);
        }
    }

    protected override bool ParseXmlAttributes(FNode parent, XmlElement xmlNode)
    {
        if (!base.ParseXmlAttributes(parent, xmlNode))
        {
            return false;
        }

        FWorldMap worldMap = parent as FWorldMap;
        if (worldMap == null)
        {
            return false;
        }

        string sprite = xmlNode.GetAttrib("Sprite");
        if (!FUtil.Valid(sprite))
        {
            return false;
        }
        // Contains is used, so a name with ".png" anywhere in it is left unchanged.
        if (!sprite.Contains(".png"))
        {
            sprite = sprite + ".png"; //NGUI calls sometimes don't include the extension ?!?!
        }
        SetBackground(sprite, Width, Height);

        float gridX = xmlNode.GetAttrib("GX", 0.0f);
        float gridY = xmlNode.GetAttrib("GY", 0.0f);

        // Cell centre in map units. If the tile size were 10 × 10, GX = 2 and GY = 3 would give
        // (25, 35) before the origin offset is added.
        Vector2 gfPosition = new Vector2(gridX * FWorld.cDefaultTileSize.x + FWorld.cDefaultTileSize.x / 2.0f, gridY * FWorld.cDefaultTileSize.y + FWorld.cDefaultTileSize.y / 2.0f);
        gfPosition += worldMap.GridOriginOffset;

        bool flipX = xmlNode.GetAttrib("FlipX", false);
        bool flipY = xmlNode.GetAttrib("FlipY", false);

        // Negating the stored scale factor mirrors the node on that axis; flipping both axes
        // amounts to a 180-degree turn.
        if (flipX)
        {
            mScaleX = mScaleX * -1.0f;
        }

        if (flipY)
        {
            mScaleY = mScaleY * -1.0f;
        }

        AddSimpleConstraintX(Width, null, FNode.Sides.Left, FNode.Sides.Left, gfPosition.x, FNode.ScaleControls.Size);
        AddSimpleConstraintY(Height, null, FNode.Sides.Bottom, FNode.Sides.Bottom, gfPosition.y, FNode.ScaleControls.Size);
        return true;
    }
}
