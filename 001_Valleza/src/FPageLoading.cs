/// <summary>
/// A full-screen loading page that fades in a dialog holding a black backdrop, a spinning gear and
/// a scroll framing a random tip. Adding it to the stage picks a tip and then starts the transition
/// in on the dialog. The end of each transition raises the matching event, so callers can sequence
/// work around it. Scroll sizes come from a static value set in Initialize, so Initialize must run
/// before GetNewTip. ShowTip starts false and becomes true only after a transition out completes,
/// so the first showing hides the tip.
/// </summary>
public class FPageLoading
  : FUIPage
{
  protected FUICollider mCollider;

  protected FNode mDialog;

  protected FSlicedSprite mBackground;

  protected FSprite mLogo;

  protected FSlicedSprite mScroll;

  protected FLabel mScrollText;

  protected FSprite mSpinner;

  protected System.Collections.Generic.List<FSprite> mDragons = new System.Collections.Generic.List<FSprite> ();

  /// <summary>
  /// Shared by every instance and zero until Initialize sets it to the screen size less 100 wide
  /// and 468 tall; for example, a 1024x768 screen gives 924x300.
  /// </summary>
  protected static UnityEngine.Vector2 cScrollSize = UnityEngine.Vector2.zero;

  private System.Action mLoadTransitionComplete;

  private System.Action mTransitionOutComplete;

  /// <summary>
  /// The Synchronized accessors lock on the instance, so handlers added or removed from different
  /// threads do not overwrite each other.
  /// </summary>
  public event System.Action HandleLoadTransitionComplete
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    add
    {
      this.mLoadTransitionComplete += value;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    remove
    {
      this.mLoadTransitionComplete -= value;
    }
  }

  public event System.Action HandleTransitionOutComplete
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    add
    {
      this.mTransitionOutComplete += value;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    remove
    {
      this.mTransitionOutComplete -= value;
    }
  }

  public bool ShowTip
  {
    get;
    set;
  }

  public FPageLoading ()
    : base ("Loading")
  {
  }

  public override void Initialize ()
  {
    this.DarkenLowerPages = true;
    this.TransitionDialogInTime = 0.25f;
    this.TransitionDialogOutTime = 0.1f;
    this.TransitionStyle = FUIPage.TransitionStyles.Fade;
    FPageLoading.cScrollSize = new UnityEngine.Vector2 (Futile.Screen.Width - 100f, Futile.Screen.Height - 468f);
    base.Initialize ();
    this.mCollider = new FUICollider ("LoadingCollider");
    this.mCollider.SetSize (UnityEngine.Mathf.FloorToInt (Futile.Screen.Width), UnityEngine.Mathf.FloorToInt (Futile.Screen.Height));
    this.mCollider.AddSimpleConstraintX (Futile.Screen.Width, null, FNode.Sides.Center, FNode.Sides.Center, 0);
    this.mCollider.AddSimpleConstraintY (Futile.Screen.Height, null, FNode.Sides.Middle, FNode.Sides.Middle, 0);
    this.AddChild (this.mCollider);
    this.mDialog = new FNode ("LoadingDialog");
    this.mDialog.AddSimpleConstraintX (Futile.Screen.Width, null, FNode.Sides.Center, FNode.Sides.Center, 0);
    this.mDialog.AddSimpleConstraintY (Futile.Screen.Height, null, FNode.Sides.Middle, FNode.Sides.Middle, 0);
    this.AddChild (this.mDialog);
    this.mBackground = new FSlicedSprite ("Background", "BlackSquare.png", -1);
    // The backdrop is 10% larger than the screen on each axis and centred, so it runs 5% past
    // every edge.
    this.mBackground.AddSimpleConstraintX (Futile.Screen.Width * 1.1f, null, FNode.Sides.Center, FNode.Sides.Center, 0);
    this.mBackground.AddSimpleConstraintY (Futile.Screen.Height * 1.1f, null, FNode.Sides.Middle, FNode.Sides.Middle, 0);
    this.mDialog.AddChild (this.mBackground);
    // The null checks keep sprites that already exist if Initialize runs again; only their
    // constraints and parenting are redone.
    if (this.mSpinner == null) {
      this.mSpinner = new FSprite ("UIGear.png");
      // The repeat action wraps a tween that adds 360 degrees to Rotation over 1.5 seconds,
      // turning the gear continuously.
      this.mSpinner.AddAction (new FNodeActionRepeat (-1, new FNodeActionTweenPropertyByFloat (1.5f, "Rotation", 360f)));
    }
    this.mSpinner.AddSimpleConstraintX (64f, null, FNode.Sides.Left, FNode.Sides.Left, -32);
    this.mSpinner.AddSimpleConstraintY (64f, null, FNode.Sides.Bottom, FNode.Sides.Bottom, 32);
    this.mDialog.AddChild (this.mSpinner);
    if (this.mScroll == null) {
      this.mScroll = new FSlicedSprite ("FTUEScroll.png", -1);
    }
    this.mScroll.AddSimpleConstraintX (FPageLoading.cScrollSize.x, null, FNode.Sides.Center, FNode.Sides.Center, 0);
    this.mScroll.AddSimpleConstraintY (FPageLoading.cScrollSize.y, null, FNode.Sides.Middle, FNode.Sides.Middle, 0);
    this.mDialog.AddChild (this.mScroll);
    this.ResizeChildren ();
    if (this.mScrollText == null) {
      // Phones get 36-point text and other devices 24.
      this.mScrollText = new FLabel ("RandomTip", FHUD.DefaultFontStyle, "Tip Goes Here", !FHUD.isPhone () ? 24f : 36f);
      this.mScrollText.Color = UnityEngine.Color.black;
      this.mScrollText.ClipAndWrap (true);
      this.mScrollText.ShrinkToFitContainer (false, FLabel.cMinPointSize);
    }
    // These start-up bounds keep the label 60 narrower and 50 shorter than the scroll, centred on
    // it; GetNewTip later replaces them with the measured text size.
    this.mScrollText.AddSimpleConstraintX (FPageLoading.cScrollSize.x - 60f, this.mScroll, FNode.Sides.Center, FNode.Sides.Center, 0);
    this.mScrollText.AddSimpleConstraintY (FPageLoading.cScrollSize.y - 50f, this.mScroll, FNode.Sides.Middle, FNode.Sides.Middle, 0);
    this.mDialog.AddChild (this.mScrollText);
    this.HandleResize ();
  }

  public override void HandleAddedToStage ()
  {
    base.HandleAddedToStage ();
    // The tip is chosen before the transition starts, so the dialog never fades in showing stale
    // or placeholder text.
    this.GetNewTip ();
    this.TransitionIn (this.mDialog);
  }

  public override void HandleRemovedFromStage ()
  {
    base.HandleRemovedFromStage ();
  }

  protected override void OnCompleteTransitionIn (AbstractGoTween tween)
  {
    base.OnCompleteTransitionIn (tween);
    if (this.mLoadTransitionComplete != null) {
      this.mLoadTransitionComplete ();
    }
  }

  public override bool TransitionOut ()
  {
    // Only the dialog is transitioned, and the call reports true without checking the result.
    this.TransitionOut (this.mDialog);
    return true;
  }

  protected override void OnCompleteTransitionOut (AbstractGoTween tween)
  {
    base.OnCompleteTransitionOut (tween);
    if (this.mTransitionOutComplete != null) {
      this.mTransitionOutComplete ();
    }
    // This is set after the listeners run, so any page shown after the first transition out
    // displays a tip.
    this.ShowTip = true;
  }

  protected void GetNewTip ()
  {
    // A tip is fetched even when ShowTip is false; both a false flag and a null tip hide the
    // scroll and its text.
    FTip tip = FTipManager.GetRandomTip ();
    if (this.ShowTip && tip != null) {
      this.mScrollText.Text = tip.Details;
      float clipWidth = FPageLoading.cScrollSize.x - 20f;
      float clipHeight = FPageLoading.cScrollSize.y - 20f;
      if (this.mScrollText.LocalScale.x > FUtil.Epsilon) {
        // Dividing by the label's x scale means the scaled text still fits; a 904 clip at scale 2
        // becomes 452 local units. Height is not divided.
        clipWidth /= this.mScrollText.LocalScale.x;
      }
      this.mScrollText.TextParams.ClipWidth = clipWidth;
      this.mScrollText.TextParams.ClipHeight = clipHeight;
      // The quads are built before TextWidth and TextHeight are read, so the sizes below match the
      // new tip.
      this.mScrollText.CreateTextQuads ();
      float textWidth = this.mScrollText.TextWidth;
      float textHeight = this.mScrollText.TextHeight;
      this.mScrollText.AddSimpleConstraintX (textWidth, null, FNode.Sides.Center, FNode.Sides.Center, 0);
      this.mScrollText.AddSimpleConstraintY (textHeight, null, FNode.Sides.Middle, FNode.Sides.Middle, 0);
      // The scroll is resized around the measured text with 100 extra width and 50 extra height;
      // for example, 400x120 text gives a 500x170 scroll.
      this.mScroll.AddSimpleConstraintX (textWidth + 100f, null, FNode.Sides.Center, FNode.Sides.Center, 0);
      this.mScroll.AddSimpleConstraintY (textHeight + 50f, null, FNode.Sides.Middle, FNode.Sides.Middle, 0);
      this.mScroll.HandleResize ();
      this.mScrollText.Visible = true;
      this.mScroll.Visible = true;
    } else {
      this.mScrollText.Visible = false;
      this.mScroll.Visible = false;
    }
  }
}
