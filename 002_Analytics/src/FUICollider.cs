using System;
using UnityEngine;

/// <summary>
/// An invisible rectangle of the node's size, centred on it, that takes the first finger's touch
/// when the touch begins inside it, while it is enabled, shown and on the stage. A touch that ends
/// within the release distance of the rectangle releases it; further away it cancels.
/// </summary>
public class FUICollider : FNode, FSingleTouchableInterface
{
	public event Action<FUICollider, FTouch> SignalPress;
	public event Action<FUICollider, FTouch> SignalMove;
	public event Action<FUICollider, FTouch> SignalRelease;
	public event Action<FUICollider, FTouch> SignalCancel;

	public bool Enabled = true;
	public float ReleaseActivationDistance;
	/// <summary>Whether the renderer outlines the area, for debugging; nothing draws it here.</summary>
	public bool ShowDebugArea;

	public FUICollider(string name) : this(name, false)
	{
	}

	public FUICollider(string name, bool showDebugArea) : base(name)
	{
		ShowDebugArea = showDebugArea;
	}

	public int TouchPriority { get { return mDepth; } }
	public FNode SingleTouchableNode { get { return this; } }
	public bool WantAdditionalTouches { get { return false; } }

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		Futile.TouchManager.AddSingleTouchTarget(this);
	}

	public override void HandleRemovedFromStage()
	{
		Futile.TouchManager.RemoveSingleTouchTarget(this);
		base.HandleRemovedFromStage();
	}

	/// <summary>How far outside the rectangle the touch lies, in the collider's own points; 0 inside.</summary>
	protected float DistanceOutside(FTouch touch)
	{
		Vector2 local = ScreenConcatenatedMatrix.GetLocalPosition(touch.Position);
		float dx = Mathf.Max(Mathf.Abs(local.x) - Width / 2, 0);
		float dy = Mathf.Max(Mathf.Abs(local.y) - Height / 2, 0);
		return Mathf.Sqrt(dx * dx + dy * dy);
	}

	protected bool IsShown()
	{
		for(FNode node = this; node != null; node = node.Container)
		{
			if(!node.Visible) return false;
		}
		return true;
	}

	public bool HandleSingleTouchBegan(FTouch touch)
	{
		if(!Enabled || !mOnStage || !IsShown() || DistanceOutside(touch) > 0) return false;
		if(SignalPress != null) SignalPress(this, touch);
		return true;
	}

	public void HandleSingleTouchMoved(FTouch touch)
	{
		if(SignalMove != null) SignalMove(this, touch);
	}

	public void HandleSingleTouchEnded(FTouch touch)
	{
		if(DistanceOutside(touch) <= ReleaseActivationDistance)
		{
			if(SignalRelease != null) SignalRelease(this, touch);
		}
		else if(SignalCancel != null) SignalCancel(this, touch);
	}

	public void HandleSingleTouchCanceled(FTouch touch)
	{
		if(SignalCancel != null) SignalCancel(this, touch);
	}

	public void HandleAdditionalTouch(FTouch touch)
	{
	}
}
