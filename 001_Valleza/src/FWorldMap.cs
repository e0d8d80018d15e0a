/*
 * Root node of a world map loaded from XML. It keeps a list of its grid model children so that a
 * map-page refresh event can refresh them. The constructor hooks Refresh to that event and records
 * itself in a static field, unhooking the previous map first. Parsing sets the grid origin that
 * grid sprites read, adds a collider the size of the map, and turns ItemType elements into item
 * visuals loaded against this map.
 */
using System;
using System.Xml;
using UnityEngine;
using System.Collections.Generic;

public class FWorldMap : FDimNode
{
    protected FUICollider mCollider;
    private static FWorldMap sSubscribedMap;

    public FWorldMap()
    {
        mGridModelNodes = new List<FNode>();
        // The previously built map is detached so only the newest map receives page refreshes.
        if (sSubscribedMap != null)
        {
            FApp.HUD.PageMetaMap.RefreshEvent -= sSubscribedMap.Refresh;
        }
        // Unsubscribing first means this handler is never registered twice.
        FApp.HUD.PageMetaMap.RefreshEvent -= Refresh;
        FApp.HUD.PageMetaMap.RefreshEvent += Refresh;
        sSubscribedMap = this;
        ShouldSortByZ = true;
        GridOriginOffset = new Vector2(0.0f, 0.0f);
    }

    protected List<FNode> mGridModelNodes;
    public Vector2 GridOriginOffset { get; set; }

    public FUICollider Collider
    {
        get { return mCollider; }
    }

    /// <summary>
    /// The ItemType visuals added in ParseXmlElement also pass through here, so grid models among
    /// them get tracked.
    /// </summary>
    public override void AddChild(FNode node)
    {
        FMapLevelGridModel modelNode = node as FMapLevelGridModel;
        if(modelNode != null)
        {
            mGridModelNodes.Add(modelNode);
        }
        base.AddChild(node);
    }

    protected override bool ParseXmlAttributes(FNode parent, XmlElement xmlNode)
    {
        if (!base.ParseXmlAttributes(parent, xmlNode))
        {
            return false;
        }

        int gridOffsetX = xmlNode.GetAttrib("OriginX", 0);
        int gridOffsetY = xmlNode.GetAttrib("OriginY", 0);
        GridOriginOffset = new Vector2(gridOffsetX, gridOffsetY);

        // The collider takes the Width and Height already parsed by the base class, so it must be
        // created after the base call.
        mCollider = new FUICollider("WorldMapColliderFoo");
        mCollider.SetSize(Width, Height);
        AddChild(mCollider);

        return true;
    }

    /// <summary>
    /// An ItemType element creates the default type's visual at tile size and lets it parse the
    /// same element with this map as parent, which the grid sprite classes require. Any failure
    /// returns false before the visual is added.
    /// </summary>
    protected override bool ParseXmlElement(FNode parent, XmlElement element)
    {
        if (element.Name == "ItemType")
        {
            string type = element.GetAttrib("Type");
            FItemType itemType = FApp.ItemTypeManager.GetDefaultType(type);
            if (itemType == null)
            {
                return false;
            }
            FNode graphic = itemType.CreateVisual(null, FWorld.cDefaultTileSize);
            if (graphic == null)
            {
                return false;
            }
            if (!graphic.LoadXml(this, element))
            {
                return false;
            }

            AddChild(graphic);
            return true;
        }
        return base.ParseXmlElement(parent, element);
    }

    /// <summary>
    /// Replaces the base refresh and refreshes only the tracked grid models, in the order they were
    /// added.
    /// </summary>
    public override void Refresh()
    {
        for(int i = 0; i < mGridModelNodes.Count; ++i)
        {
            mGridModelNodes[i].Refresh();
        }
    }
}
