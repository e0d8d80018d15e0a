using UnityEngine;

/// <summary>
/// A window onto content larger than itself: the content moves under it as it scrolls, within the
/// bounds the content's size allows, and a finger dragged over the window scrolls it.
/// </summary>
public class FScrollNode : FNode
{
	protected FNode mContent;

	protected FUICollider mDragCollider;

	protected Vector2 mContainerSize;

	protected Vector2 mContentSize;

	protected Vector2 mScrollPosition;

	public FScrollNode (string name)
		: base (name)
	{
		mContent = new FNode (name + "Content");
		mDragCollider = new FUICollider (name + "Drag");
		mDragCollider.SignalMove += HandleDragMove;
		AddChild (mDragCollider);
		AddChild (mContent);
		CanScrollX = true;
		CanScrollY = true;
	}

	public bool CanScrollX { get; set; }

	public bool CanScrollY { get; set; }

	public float MinScrollX { get { return 0; } }

	public float MinScrollY { get { return 0; } }

	public float MaxScrollX { get { return Mathf.Max (0, mContentSize.x - mContainerSize.x); } }

	public float MaxScrollY { get { return Mathf.Max (0, mContentSize.y - mContainerSize.y); } }

	/// <summary>
	/// The window's size, and the content's, from which the scroll bounds follow.
	/// </summary>
	protected void SetSizes (Vector2 containerSize, Vector2 contentSize)
	{
		mContainerSize = containerSize;
		mContentSize = contentSize;
		mDragCollider.SetSize (containerSize.x, containerSize.y);
		SetScrollPosition (mScrollPosition);
	}

	/// <summary>
	/// Moves the content left by the x and up by the y, kept within the bounds.
	/// </summary>
	public void SetScrollPosition (Vector2 position)
	{
		mScrollPosition = new Vector2 (Mathf.Clamp (position.x, MinScrollX, MaxScrollX), Mathf.Clamp (position.y, MinScrollY, MaxScrollY));
		mContent.Position = new Vector2 (-mScrollPosition.x, mScrollPosition.y);
	}

	/// <summary>
	/// Scrolls along the axes that may scroll, as far as the finger moved.
	/// </summary>
	public void HandleDragMove (FUICollider collider, FTouch touch)
	{
		Vector2 delta = touch.DeltaPosition;
		SetScrollPosition (mScrollPosition + new Vector2 (CanScrollX ? -delta.x : 0, CanScrollY ? delta.y : 0));
	}
}
