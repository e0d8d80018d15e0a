using UnityEngine;

/// <summary>
/// A screen of the HUD: FHUD pushes it onto the stage and takes it off. A page brings its dialog in
/// and out with its transition style, and may darken the pages below it and slide letterbox bars
/// over the screen's top and bottom edges.
/// </summary>
public class FUIPage : FNode
{
	public enum TransitionStyles
	{
		Fade, Top
	}

	public const float cLetterboxAnimTime = 0.3f;

	protected bool mInitialized;

	protected FNode mTransitionNode;

	protected float mTransitionRestY;

	protected GoTween mTransitionInTween;

	protected bool mTransitionOutPending;

	protected FSprite mLetterboxTopBar;

	protected FSprite mLetterboxBottomBar;

	protected FSprite mDarken;

	public FUIPage (string name)
		: base (name)
	{
		TransitionDialogInTime = 0.25f;
		TransitionDialogOutTime = 0.25f;
	}

	public bool DarkenLowerPages { get; set; }

	public float TransitionDialogInTime { get; set; }

	public float TransitionDialogOutTime { get; set; }

	public TransitionStyles TransitionStyle { get; set; }

	public bool Initialized { get { return mInitialized; } }

	/// <summary>
	/// Whether the page is on the HUD.
	/// </summary>
	public bool On { get { return OnStage; } }

	public virtual void Initialize ()
	{
		mInitialized = true;
		AddSimpleConstraintX (Futile.Screen.Width, null, Sides.Center, Sides.Center, 0);
		AddSimpleConstraintY (Futile.Screen.Height, null, Sides.Middle, Sides.Middle, 0);
	}

	/// <summary>
	/// A page that darkens the pages below it lies over them on a dark, see-through backdrop.
	/// </summary>
	public override void HandleAddedToStage ()
	{
		if (DarkenLowerPages && mDarken == null) {
			mDarken = new FSprite ("PageDarken", "BlackSquare.png");
			mDarken.Alpha = 0.5f;
			mDarken.AddSimpleConstraintX (Futile.Screen.Width, null, Sides.Center, Sides.Center, 0);
			mDarken.AddSimpleConstraintY (Futile.Screen.Height, null, Sides.Middle, Sides.Middle, 0);
			AddChildAtIndex (mDarken, 0);
		}
		base.HandleAddedToStage ();
	}

	public virtual void Layout (LayoutStyles style)
	{
	}

	/// <summary>
	/// Brings the dialog in with the page's style; OnCompleteTransitionIn follows when it is in.
	/// </summary>
	public void TransitionIn (FNode dialog)
	{
		mTransitionNode = dialog;
		mTransitionOutPending = false;
		Go.killAllTweensWithTarget (dialog);
		if (TransitionStyle == TransitionStyles.Top) {
			mTransitionRestY = dialog.y;
			dialog.y = mTransitionRestY + Futile.Screen.Height;
			mTransitionInTween = Go.to (dialog, TransitionDialogInTime, new GoTweenConfig ().floatProp ("y", mTransitionRestY).onComplete (OnCompleteTransitionIn));
		} else {
			dialog.Alpha = 0;
			mTransitionInTween = Go.to (dialog, TransitionDialogInTime, new GoTweenConfig ().floatProp ("Alpha", 1f).onComplete (OnCompleteTransitionIn));
		}
	}

	/// <summary>
	/// Takes the dialog out with the page's style, once it is all the way in; OnCompleteTransitionOut
	/// takes the page off the HUD.
	/// </summary>
	public void TransitionOut (FNode dialog)
	{
		mTransitionNode = dialog;
		if (mTransitionInTween != null && !mTransitionInTween.isComplete) {
			mTransitionOutPending = true;
			return;
		}
		if (TransitionStyle == TransitionStyles.Top) {
			Go.to (dialog, TransitionDialogOutTime, new GoTweenConfig ().floatProp ("y", mTransitionRestY + Futile.Screen.Height).onComplete (OnCompleteTransitionOut));
		} else {
			Go.to (dialog, TransitionDialogOutTime, new GoTweenConfig ().floatProp ("Alpha", 0f).onComplete (OnCompleteTransitionOut));
		}
	}

	/// <summary>
	/// False when the page has no transition out: the HUD then takes it off at once.
	/// </summary>
	public virtual bool TransitionOut ()
	{
		return false;
	}

	protected virtual void OnCompleteTransitionIn (AbstractGoTween tween)
	{
		if (mTransitionOutPending) {
			mTransitionOutPending = false;
			TransitionOut (mTransitionNode);
		}
	}

	/// <summary>
	/// The dialog is put back where and how it rests, for the next showing, and the page leaves.
	/// </summary>
	protected virtual void OnCompleteTransitionOut (AbstractGoTween tween)
	{
		if (mTransitionNode != null) {
			mTransitionNode.Alpha = 1;
			if (TransitionStyle == TransitionStyles.Top) {
				mTransitionNode.y = mTransitionRestY;
			}
		}
		RemoveFromContainer ();
	}

	/// <summary>
	/// Hides the page while the screen is captured.
	/// </summary>
	public void ScreenShotOn ()
	{
		Visible = false;
	}

	public void ScreenShotOff ()
	{
		Visible = true;
	}

	/// <summary>
	/// True when the page used the back button.
	/// </summary>
	public virtual bool HandleAndroidBackButton ()
	{
		return false;
	}

	/// <summary>
	/// Puts bars of the height just outside the screen's top and bottom edges, ready to slide in.
	/// </summary>
	protected void PrepareLetterboxBars (float height)
	{
		if (mLetterboxTopBar == null) {
			mLetterboxTopBar = new FSprite ("LetterboxTop", "BlackSquare.png");
			mLetterboxBottomBar = new FSprite ("LetterboxBottom", "BlackSquare.png");
		}
		mLetterboxTopBar.RemoveConstraints ();
		mLetterboxTopBar.AddSimpleConstraintX (Futile.Screen.Width, null, Sides.Center, Sides.Center, 0);
		mLetterboxTopBar.AddSimpleConstraintY (height, null, Sides.Bottom, Sides.Top, 0);
		AddChild (mLetterboxTopBar);
		mLetterboxBottomBar.RemoveConstraints ();
		mLetterboxBottomBar.AddSimpleConstraintX (Futile.Screen.Width, null, Sides.Center, Sides.Center, 0);
		mLetterboxBottomBar.AddSimpleConstraintY (height, null, Sides.Top, Sides.Bottom, 0);
		AddChild (mLetterboxBottomBar);
	}

	/// <summary>
	/// Slides the bars onto the screen's edges, or back off them.
	/// </summary>
	protected void AnimateLetterboxBars (bool show)
	{
		if (mLetterboxTopBar == null || !mLetterboxTopBar.OnStage) {
			return;
		}
		float top = Futile.Screen.HalfHeight + mLetterboxTopBar.Height / 2;
		float bottom = -Futile.Screen.HalfHeight - mLetterboxBottomBar.Height / 2;
		if (show) {
			top -= mLetterboxTopBar.Height;
			bottom += mLetterboxBottomBar.Height;
		}
		Go.to (mLetterboxTopBar, cLetterboxAnimTime, new GoTweenConfig ().floatProp ("y", top));
		Go.to (mLetterboxBottomBar, cLetterboxAnimTime, new GoTweenConfig ().floatProp ("y", bottom));
	}
}
