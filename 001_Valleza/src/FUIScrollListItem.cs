using UnityEngine;

/// <summary>
/// An entry of an FUIScrollList. Its size, when set, takes the place of the list's item size.
/// </summary>
public class FUIScrollListItem : FNode
{
	public FUIScrollListItem ()
		: base ("ScrollListItem")
	{
	}

	public Vector2 ItemSize { get; set; }

	public virtual void Initialize ()
	{
	}
}
