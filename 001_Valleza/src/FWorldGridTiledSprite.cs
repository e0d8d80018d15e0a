/*
 * Covers the world map with a grid of repeated sprites anchored to a grid cell. ParseXmlAttributes
 * checks the parent map, the sprite name and a non-zero Width and Height. It then works out enough
 * columns and rows to span the map plus one extra. SetBackground builds that grid once under a
 * rotated top-level node. Finally the whole node is pinned at the cell centre plus the XML
 * offsets.
 */
using System.Xml;
using UnityEngine;

public class FWorldGridTiledSprite : FNode
{
    protected FNode mTopLevel;
    protected float mAngle;

    public FWorldGridTiledSprite() : base("WorldGridTiledSprite")
    {
    }

    public override float Width { get; set; }
    public override float Height { get; set; }

    public void SetBackground(string background, float width, float height, Vector2 size)
    {
        // Only the first call builds the grid; later calls keep the old tiles and ignore their
        // arguments.
        if(mTopLevel == null)
        {
            mTopLevel = new FNode("WorldGridTiledSpriteTopLevel");
            // The loop bounds are floats, so a fractional count rounds up: size.x = 3.5 builds
            // columns 0 to 3, four in all.
            for (int i = 0; i < size.x; ++i)
            {
                for (int j = 0; j < size.y; ++j)
                {
                    FSprite child = new FSprite(background);
                    child.Width = width;
                    child.Height = height;
                    child.Position = new Vector2(width * i, height * j);
                    mTopLevel.AddChild(child);
                }
            }
            mTopLevel.Rotation = mAngle;
            AddChild(mTopLevel);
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
        if (!sprite.Contains(".png"))
        {
            sprite = sprite + ".png"; //NGUI calls sometimes don't include the extension ?!?!
        }

        // A zero tile size is rejected here, before the map size is divided by it below.
        if (Width == 0.0f || Height == 0.0f)
        {
            return false;
        }

        // Read before SetBackground, which applies it as the rotation of the top-level node.
        mAngle = xmlNode.GetAttrib("Angle", 0.0f);
        // Example: a 1000-wide map with 300-wide tiles gives 4.33 columns, which the loop turns
        // into 5 tiles spanning 1500.
        float columns = worldMap.Width / Width + 1.0f;
        float rows = worldMap.Height / Height + 1.0f;
        
        Vector2 tiledSize = new Vector2(columns, rows);
        SetBackground(sprite, Width, Height, tiledSize);

        sortZ = 100.0f;

        float gridX = xmlNode.GetAttrib("GX", 0.0f);
        float gridY = xmlNode.GetAttrib("GY", 0.0f);

        float offsetX = xmlNode.GetAttrib("OffsetX", 0.0f);
        float offsetY = xmlNode.GetAttrib("OffsetY", 0.0f);

        Vector2 gfPosition = new Vector2(gridX * FWorld.cDefaultTileSize.x + FWorld.cDefaultTileSize.x / 2.0f + offsetX, gridY * FWorld.cDefaultTileSize.y + FWorld.cDefaultTileSize.y / 2.0f + offsetY);
        gfPosition += worldMap.GridOriginOffset;

        AddSimpleConstraintX(Width, null, FNode.Sides.Left, FNode.Sides.Left, gfPosition.x, FNode.ScaleControls.Size);
        AddSimpleConstraintY(Height, null, FNode.Sides.Bottom, FNode.Sides.Bottom, gfPosition.y, FNode.ScaleControls.Size);
        return true;
    }
}
