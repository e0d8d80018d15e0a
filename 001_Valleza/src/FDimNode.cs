using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

/// <summary>
/// A node with a size of its own, read with its children from a layout: each child element names
/// the node type that reads it (a WorldGridSprite element is an FWorldGridSprite). With
/// ShouldSortByZ its children are kept in the order of their sortZ, the deepest first.
/// </summary>
public class FDimNode : FNode
{
	public bool ShouldSortByZ { get; set; }

	public FDimNode () : base ("DimNode")
	{
	}

	public override void AddChild (FNode node)
	{
		base.AddChild (node);
		if (ShouldSortByZ) {
			// A stable sort, so children at one depth keep the order they came in.
			List<FNode> sorted = mChildNodes.OrderByDescending (child => child.sortZ).ToList ();
			mChildNodes.Clear ();
			mChildNodes.AddRange (sorted);
		}
	}

	protected override bool ParseXmlElement (FNode parent, XmlElement element)
	{
		Type type = Type.GetType ("F" + element.Name);
		if (type == null || !typeof (FNode).IsAssignableFrom (type)) {
			return base.ParseXmlElement (parent, element);
		}
		FNode node = (FNode)Activator.CreateInstance (type);
		if (!node.LoadXml (this, element)) {
			return false;
		}
		AddChild (node);
		return true;
	}
}
