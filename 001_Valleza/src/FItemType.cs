using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// A kind of unit or building, read from the item types file: its names, pictures, the abstract
/// types it counts as, the item types it is made of and its customization.
/// </summary>
public class FItemType
{
	public int ID { get; set; }
	public string Name { get; set; }
	public string VisibleName { get; set; }
	public string Icon { get; set; }
	public string Portrait { get; set; }
	public bool Badged { get; set; }
	public bool Unlocked { get; protected set; }
	public FCustomization Customization { get; set; }
	public List<int> AbstractTypeIDs = new List<int> ();

	/// <summary>
	/// The item types this one is made of, in file order.
	/// </summary>
	public List<FItemType> Items = new List<FItemType> ();

	protected List<string> mItemNames = new List<string> ();

	public bool LoadXml (XmlElement root, FItemTypeManager manager)
	{
		Name = root.GetAttrib ("Name", string.Empty);
		if (!FUtil.Valid (Name)) {
			return false;
		}
		VisibleName = FLoc.GetString ("ItemType." + Name + ".VisibleName", false);
		Icon = root.GetAttrib ("Icon", string.Empty);
		Portrait = root.GetAttrib ("Portrait", string.Empty);
		Badged = root.GetAttrib ("Badged", false);
		Unlocked = root.GetAttrib ("StartsUnlocked", true);
		Customization = FCustomizationManager.GetCustomization (root.GetAttrib ("Customization"));
		foreach (string abstractName in root.GetAttrib ("Abstract", string.Empty).Split (',')) {
			if (FUtil.Valid (abstractName.Trim ())) {
				AbstractTypeIDs.Add (manager.GetAbstractTypeID (abstractName.Trim ()));
			}
		}
		foreach (XmlElement item in root.SelectNodes ("Item")) {
			mItemNames.Add (item.GetAttrib ("Name", string.Empty));
		}
		return true;
	}

	/// <summary>
	/// Joins the item names to their types once every type is read; unknown names are dropped.
	/// </summary>
	public void FinishLoad (FItemTypeManager manager)
	{
		foreach (string itemName in mItemNames) {
			FItemType item = manager.GetDefaultType (itemName);
			if (item != null) {
				Items.Add (item);
			}
		}
	}

	public bool IsType (int abstractTypeID)
	{
		return AbstractTypeIDs.Contains (abstractTypeID);
	}

	/// <summary>
	/// A sprite of the item type's icon at the size, added to the parent when there is one.
	/// </summary>
	public FNode CreateVisual (FNode parent, Vector2 size)
	{
		FSprite sprite = new FSprite (Icon);
		sprite.SetSize (size.x, size.y);
		if (parent != null) {
			parent.AddChild (sprite);
		}
		return sprite;
	}

	public void Unlock ()
	{
		Unlocked = true;
	}
}
