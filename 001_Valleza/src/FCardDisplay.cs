using UnityEngine;

/// <summary>
/// A card in its frame: its portrait and the player's level of it, or a lock when the slot or
/// the card is locked. A tap calls the clicked handler, a second tap soon after the double-clicked
/// one. A finger dragged over the card scrolls the list it sits in, or else drags a copy of the
/// card along.
/// </summary>
public class FCardDisplay : FNode
{
	public delegate bool CardClickedFunc (FCardDisplay card, out Vector2 outPos);

	public static readonly Vector2 cDisplaySize = new Vector2 (120, 160);

	public const float cDoubleTapTime = 0.3f;

	protected FPlayer mPlayer;

	protected bool mIsDragImage;

	protected bool mIsAmbassador;

	protected FCard mCard;

	protected int mIndex = -1;

	protected bool mLocked;

	protected bool mShowLevel;

	protected CardClickedFunc mClickedFunc;

	protected CardClickedFunc mDoubleClickedFunc;

	protected FScrollNode mScrollNode;

	protected FSlicedSprite mFrame;

	protected FSprite mPortrait;

	protected FLabel mLevel;

	protected FSprite mLock;

	protected FUICollider mCollider;

	protected FCardDisplay mDragImage;

	protected float mLastTapTime = -1;

	protected float mLevelScale = 1;

	protected Vector2 mLevelOffset;

	public FCardDisplay (FPlayer player, bool isDragImage, bool isAmbassador)
		: base ("CardDisplay")
	{
		mPlayer = player;
		mIsDragImage = isDragImage;
		mIsAmbassador = isAmbassador;
		mFrame = new FSlicedSprite ("CardFrame", isAmbassador ? "AmbassadorCardFrame.png" : "CardFrame.png");
		AddChild (mFrame);
		mCollider = new FUICollider ("CardCollider");
		mCollider.SignalRelease += HandleRelease;
		mCollider.SignalMove += HandleMove;
		mCollider.SignalCancel += HandleCancel;
		mCollider.ReleaseActivationDistance = FUIButton.cDefaultReleaseActivationDistance;
		AddChild (mCollider);
	}

	public FCard Card { get { return mCard; } }

	public int Index { get { return mIndex; } }

	/// <summary>
	/// The copy of the card that follows the finger while it drags; null when there is no drag.
	/// </summary>
	public FNode DragImage { get { return mDragImage; } }

	public FUICollider GetCollider ()
	{
		return mCollider;
	}

	/// <summary>
	/// The card's handlers, its slot's index and its card; a locked slot takes no taps and the
	/// level shows only when asked.
	/// </summary>
	public void Init (CardClickedFunc cardClickedFunc, CardClickedFunc cardDoubleClickedFunc, int index, FCard card, bool locked, bool showLevel, FScrollNode scrollNode = null)
	{
		mClickedFunc = cardClickedFunc;
		mDoubleClickedFunc = cardDoubleClickedFunc;
		mIndex = index;
		mLocked = locked;
		mShowLevel = showLevel;
		mScrollNode = scrollNode;
		SetCard (card, mPlayer);
	}

	/// <summary>
	/// Shows the card, as the player has it; a card the player has not unlocked locks the slot.
	/// </summary>
	public void SetCard (FCard card, FPlayer player)
	{
		mCard = card;
		mPlayer = player;
		if (card != null && player != null) {
			mLocked = card.IsLocked (player);
		}
		if (card != null) {
			if (mPortrait == null) {
				mPortrait = new FSprite ("CardPortrait", card.GetPortrait ());
				mPortrait.AddConstraint (Sides.Left, null, Sides.Left, 8);
				mPortrait.AddConstraint (Sides.Right, null, Sides.Right, -8);
				mPortrait.AddConstraint (Sides.Top, null, Sides.Top, -8);
				mPortrait.AddConstraint (Sides.Bottom, null, Sides.Bottom, 32);
			} else {
				mPortrait.SetSprite (card.GetPortrait ());
			}
			AddChildAtIndex (mPortrait, 1);
		} else if (mPortrait != null) {
			mPortrait.RemoveFromContainer ();
		}
		if (card != null && mShowLevel && !mLocked) {
			if (mLevel == null) {
				mLevel = new FLabel ("CardLevel", FHUD.DefaultStrokeFontStyle, string.Empty, 24);
			}
			mLevel.Text = card.GetLevel (player).ToString ();
			AddChild (mLevel);
		} else if (mLevel != null) {
			mLevel.RemoveFromContainer ();
		}
		if (mLocked) {
			if (mLock == null) {
				mLock = new FSprite ("CardLock", "Lock.png");
				mLock.AddSimpleConstraint (new Vector2 (48, 48));
			}
			AddChild (mLock);
		} else if (mLock != null) {
			mLock.RemoveFromContainer ();
		}
		PlaceLevel ();
		HandleResize ();
	}

	public void SetLevelScale (float scale)
	{
		mLevelScale = scale;
		PlaceLevel ();
	}

	public void SetLevelOffset (float xOffset, float yOffset)
	{
		mLevelOffset = new Vector2 (xOffset, yOffset);
		PlaceLevel ();
	}

	protected void PlaceLevel ()
	{
		if (mLevel != null) {
			mLevel.RemoveConstraints ();
			mLevel.AddSimpleConstraintX (cDisplaySize.x * mLevelScale, null, Sides.Center, Sides.Center, mLevelOffset.x);
			mLevel.AddSimpleConstraintY (32 * mLevelScale, null, Sides.Bottom, Sides.Bottom, mLevelOffset.y);
			mLevel.HandleResize ();
		}
	}

	/// <summary>
	/// The portrait grows in from the scale given, after the delay.
	/// </summary>
	public void EnableRevealAnimation (float delay, float startScale)
	{
		if (mPortrait != null) {
			mPortrait.Scale = startScale;
			mPortrait.AddAction (new FNodeActionSequence (new FNodeActionDelay (delay), new FNodeActionTweenPropertyToFloat (0.3f, "Scale", 1f, GoEaseType.BackOut)));
		}
	}

	/// <summary>
	/// The frame, the collider and the lock take the card's size.
	/// </summary>
	public override void HandleResize ()
	{
		base.HandleResize ();
		mFrame.SetSize (Width, Height);
		mCollider.SetSize (Width, Height);
		mFrame.HandleResize ();
	}

	protected void HandleRelease (FUICollider collider, FTouch touch)
	{
		if (mDragImage != null) {
			mDragImage.DelayedDispose ();
			mDragImage = null;
		}
		if (mLocked || mIsDragImage) {
			return;
		}
		Vector2 outPos;
		bool doubleTap = mLastTapTime >= 0 && Time.time - mLastTapTime <= cDoubleTapTime;
		mLastTapTime = doubleTap ? -1 : Time.time;
		if (doubleTap && mDoubleClickedFunc != null) {
			mDoubleClickedFunc (this, out outPos);
		} else if (mClickedFunc != null) {
			mClickedFunc (this, out outPos);
		}
	}

	protected void HandleMove (FUICollider collider, FTouch touch)
	{
		if (mScrollNode != null) {
			mScrollNode.HandleDragMove (collider, touch);
			return;
		}
		if (mLocked || mCard == null || mIsDragImage) {
			return;
		}
		if (mDragImage == null) {
			mDragImage = new FCardDisplay (mPlayer, true, mIsAmbassador);
			mDragImage.AddSimpleConstraint (new Vector2 (Width, Height));
			mDragImage.Init (null, null, mIndex, mCard, false, false);
			mDragImage.Alpha = 0.8f;
			Futile.stage.AddChild (mDragImage);
			mDragImage.RemoveConstraints ();
		}
		mDragImage.Position = touch.Position;
	}

	protected void HandleCancel (FUICollider collider, FTouch touch)
	{
		if (mDragImage != null) {
			mDragImage.DelayedDispose ();
			mDragImage = null;
		}
	}
}
