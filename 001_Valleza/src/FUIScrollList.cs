using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scrolling list of items, laid out in a row, a column, or rows and columns of item-sized
/// cells. Content smaller than the list is centred in it; larger content starts at the list's
/// top left and scrolls.
/// </summary>
public class FUIScrollList : FScrollNode
{
	protected List<FUIScrollListItem> mItems = new List<FUIScrollListItem> ();

	protected Vector2 mItemSize;

	public FUIScrollList (string name)
		: base (name)
	{
	}

	public void Initialize (Vector2 containerSize, Vector2 itemSize)
	{
		mItemSize = itemSize;
		SetSizes (containerSize, Vector2.zero);
	}

	public void AddItem (FUIScrollListItem item)
	{
		mItems.Add (item);
		mContent.AddChild (item);
	}

	public FUIScrollListItem GetItem (int index)
	{
		return mItems [index];
	}

	public int GetNumItems ()
	{
		return mItems.Count;
	}

	/// <summary>
	/// Takes every item out of the list, disposing of them when asked.
	/// </summary>
	public void RemoveItems (bool dispose)
	{
		foreach (FUIScrollListItem item in mItems) {
			if (dispose) {
				item.DelayedDispose ();
			} else {
				item.RemoveFromContainer ();
			}
		}
		mItems.Clear ();
		SetSizes (mContainerSize, Vector2.zero);
	}

	/// <summary>
	/// One column, top to bottom; each item takes its own height when it has one.
	/// </summary>
	public void LayoutVertical (Vector2 containerSize, Vector2 itemSize)
	{
		mItemSize = itemSize;
		float height = 0;
		foreach (FUIScrollListItem item in mItems) {
			height += SizeOf (item).y;
		}
		SetSizes (containerSize, new Vector2 (itemSize.x, height));
		float top = ContentTop ();
		foreach (FUIScrollListItem item in mItems) {
			Vector2 size = SizeOf (item);
			Place (item, new Vector2 (0, top - size.y / 2), size);
			top -= size.y;
		}
	}

	/// <summary>
	/// One row, left to right.
	/// </summary>
	public void LayoutHorizontal (Vector2 containerSize, Vector2 itemSize)
	{
		LayoutRows (containerSize, itemSize, 1);
	}

	/// <summary>
	/// As many rows as asked; the items fill each column, top to bottom, then the next to the right.
	/// </summary>
	public void LayoutRows (Vector2 containerSize, Vector2 itemSize, int rows)
	{
		rows = Mathf.Max (1, rows);
		LayoutCells (containerSize, itemSize, rows, (mItems.Count + rows - 1) / rows);
	}

	/// <summary>
	/// As many rows as the list's height holds; the items fill each column, then the next.
	/// </summary>
	public void LayoutColumns (Vector2 containerSize, Vector2 itemSize)
	{
		int rows = Mathf.Max (1, Mathf.FloorToInt (containerSize.y / itemSize.y));
		LayoutCells (containerSize, itemSize, rows, (mItems.Count + rows - 1) / rows);
	}

	protected void LayoutCells (Vector2 containerSize, Vector2 itemSize, int rows, int columns)
	{
		mItemSize = itemSize;
		SetSizes (containerSize, new Vector2 (columns * itemSize.x, Mathf.Min (rows, mItems.Count) * itemSize.y));
		float left = ContentLeft ();
		float top = ContentTop ();
		for (int i = 0; i < mItems.Count; i++) {
			int column = i / rows;
			int row = i % rows;
			Place (mItems [i], new Vector2 (left + (column + 0.5f) * itemSize.x, top - (row + 0.5f) * itemSize.y), itemSize);
		}
	}

	protected Vector2 SizeOf (FUIScrollListItem item)
	{
		return item.ItemSize.y > 0 ? item.ItemSize : mItemSize;
	}

	protected float ContentLeft ()
	{
		return -Mathf.Min (mContentSize.x, mContainerSize.x) / 2;
	}

	protected float ContentTop ()
	{
		return Mathf.Min (mContentSize.y, mContainerSize.y) / 2;
	}

	/// <summary>
	/// Puts the item at the centre of its cell, at the cell's size, in place of any constraints.
	/// </summary>
	protected void Place (FUIScrollListItem item, Vector2 center, Vector2 size)
	{
		item.RemoveConstraints ();
		item.SetSize (size.x, size.y);
		item.Position = center;
		item.ResizeChildren ();
	}
}
