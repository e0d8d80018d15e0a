/*
 * Builds a centred dialog with a title, a message, an optional OK button and an optional spinner,
 * and shows it above the other pages. Initialize creates every node, but the OK button and the
 * spinner are only attached later, by SetText and TurnOnSpinner. So SetText and the spinner calls
 * need Initialize to have run first. The dialog box slides in when the page reaches the stage and
 * slides out through TransitionOut. Close, the OK button and the back button all pop the page from
 * the HUD.
 */
using UnityEngine;

/// <summary>
/// A dialog page with a title, a message, an OK button that closes it and a spinner that can turn
/// while it waits. It darkens the pages below it.
/// </summary>
public class FPageOkDialog : FUIPage
{
	public enum Styles
	{
		Normal
	}

	/// <summary>
	/// What the back button does on the dialog: Button0 presses its OK button.
	/// </summary>
	public enum AndroidBackButtonType
	{
		Button0
	}

	/// <summary>
	/// The message area's height comes from this size: 320 - 190 = 130, starting 80 below the top,
	/// which leaves room for the title above and the button below.
	/// </summary>
	protected static readonly Vector2 cDialogSize = new Vector2 (600, 320);

	protected FUICollider mCollider;

	protected FNode mDialog;

	protected FSlicedSprite mBackground;

	protected FLabel mTitleText;

	protected FLabel mMessageText;

	protected FUIButton mOkButton;

	protected FSprite mSpinner;

	public FPageOkDialog (string name)
		: base (name)
	{
	}

	public AndroidBackButtonType BackButtonType { get; set; }

	public override void Initialize ()
	{
		DarkenLowerPages = true;
		base.Initialize ();
		// Takes the touches meant for the pages below.
		mCollider = new FUICollider ("OkDialogCollider");
		mCollider.SetSize (Futile.Screen.Width, Futile.Screen.Height);
		AddChild (mCollider);
		mDialog = new FNode ("OkDialog");
		mDialog.AddSimpleConstraint (cDialogSize);
		AddChild (mDialog);
		mBackground = new FSlicedSprite ("OkDialogBackground", "BGTrans.png");
		mBackground.AddSimpleConstraint (cDialogSize);
		mDialog.AddChild (mBackground);
		mTitleText = new FLabel (FHUD.DefaultTitleFontStyle, string.Empty, 32, true);
		mTitleText.AddSimpleConstraintX (cDialogSize.x - 40, null, Sides.Center, Sides.Center, 0);
		mTitleText.AddSimpleConstraintY (50, null, Sides.Top, Sides.Top, -20);
		mDialog.AddChild (mTitleText);
		mMessageText = new FLabel (FHUD.DefaultFontStyle, string.Empty, 24, true);
		mMessageText.ClipAndWrap (true);
		mMessageText.AddSimpleConstraintX (cDialogSize.x - 60, null, Sides.Center, Sides.Center, 0);
		mMessageText.AddSimpleConstraintY (cDialogSize.y - 190, null, Sides.Top, Sides.Top, -80);
		mDialog.AddChild (mMessageText);
		// The button is built here but is attached only when SetText asks for it.
		mOkButton = new FUIButton ("OkDialogOk");
		mOkButton.SetBackground (FHUD.DefaultButtonBGImage, false);
		mOkButton.SetText (FLoc.GetString ("OK"), FHUD.DefaultButtonFontStyle, FHUD.DefaultButtonPtSize, 14);
		mOkButton.HandleRelease += HandleOkButton;
		mOkButton.AddSimpleConstraintX (200, null, Sides.Center, Sides.Center, 0);
		mOkButton.AddSimpleConstraintY (FHUD.DefaultButtonHeight, null, Sides.Bottom, Sides.Bottom, 20);
		mSpinner = new FSprite ("UIGear.png");
		// The spinner turns 360 degrees every 1.5 seconds and repeats without end (-1). It is
		// shown only while TurnOnSpinner has added it to the dialog.
		mSpinner.AddAction (new FNodeActionRepeat (-1, new FNodeActionTweenPropertyByFloat (1.5f, "Rotation", 360f)));
		mSpinner.AddSimpleConstraintX (64, null, Sides.Center, Sides.Center, 0);
		mSpinner.AddSimpleConstraintY (64, null, Sides.Bottom, Sides.Bottom, 28);
	}

	/// <summary>
	/// When showButton is false, the OK button is removed, so only Close can dismiss the dialog.
	/// ResizeChildren lays out a newly added button.
	/// </summary>
	public void SetText (string title, string message, bool showButton)
	{
		mTitleText.Text = title;
		mMessageText.Text = message;
		if (showButton) {
			mDialog.AddChild (mOkButton);
		} else {
			mOkButton.RemoveFromContainer ();
		}
		ResizeChildren ();
	}

	/// <summary>
	/// The spinner sits at the bottom centre, the same area the OK button uses.
	/// </summary>
	public void TurnOnSpinner ()
	{
		mDialog.AddChild (mSpinner);
	}

	public void TurnOffSpinner ()
	{
		mSpinner.RemoveFromContainer ();
	}

	public override void HandleAddedToStage ()
	{
		base.HandleAddedToStage ();
		TransitionIn (mDialog);
	}

	/// <summary>
	/// Only the dialog box is animated out, matching the TransitionIn in HandleAddedToStage.
	/// </summary>
	public override bool TransitionOut ()
	{
		TransitionOut (mDialog);
		return true;
	}

	public void Close ()
	{
		FApp.HUD.PopPage (this);
	}

	protected void HandleOkButton (FUIButton button, FTouch touch)
	{
		Close ();
	}

	/// <summary>
	/// The back button closes the dialog only while the OK button is on stage, so a dialog shown
	/// without its button stays open. The method returns true whether or not it closed the dialog.
	/// </summary>
	public override bool HandleAndroidBackButton ()
	{
		if (BackButtonType == AndroidBackButtonType.Button0 && mOkButton.OnStage) {
			Close ();
		}
		return true;
	}
}
