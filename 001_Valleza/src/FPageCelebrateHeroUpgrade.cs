/*
 * Shows a page of freshly upgraded hero cards. AddCard queues cards, StartCelebration lays them
 * out as revealed card displays and pushes the page on the HUD, and the Continue button empties
 * the queue and pops the page. Cards stay queued until Continue is pressed, so a second
 * StartCelebration before that shows the same cards again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Celebrates the heroes the player has just upgraded: the cards queued up are shown together
/// over the other pages, until the player taps Continue.
/// </summary>
public class FPageCelebrateHeroUpgrade : FUIPage
{
	protected List<FCard> mCards = new List<FCard> ();

	protected FNode mDialog;

	protected FLabel mTitleText;

	protected FUIButton mContinueButton;

	protected List<FCardDisplay> mDisplays = new List<FCardDisplay> ();

	public FPageCelebrateHeroUpgrade (string name)
		: base (name)
	{
		DarkenLowerPages = true;
	}

	public override void Initialize ()
	{
		base.Initialize ();
		mDialog = new FNode ("CelebrateDialog");
		mDialog.AddSimpleConstraint (new Vector2 (Futile.Screen.Width, Futile.Screen.Height));
		AddChild (mDialog);
		mTitleText = new FLabel (FHUD.DefaultTitleFontStyle, FLoc.GetString ("HeroUpgraded"), 48, true);
		mTitleText.AddSimpleConstraintX (580, null, Sides.Center, Sides.Center, 0);
		mTitleText.AddSimpleConstraintY (70, null, Sides.Top, Sides.Top, -75);
		mDialog.AddChild (mTitleText);
		mContinueButton = new FUIButton ("CelebrateContinue");
		mContinueButton.SetBackground (FHUD.DefaultButtonBGImage, false);
		mContinueButton.SetText (FLoc.GetString ("GameOverContinue"), FHUD.DefaultButtonFontStyle, FHUD.DefaultButtonPtSize, 14);
		mContinueButton.HandleRelease += HandleContinueButton;
		mContinueButton.AddSimpleConstraintX (350, null, Sides.Center, Sides.Center, 0);
		mContinueButton.AddSimpleConstraintY (FHUD.DefaultButtonHeight, null, Sides.Bottom, Sides.Bottom, 50);
		mDialog.AddChild (mContinueButton);
	}

	/// <summary>
	/// A card already in the queue is not added twice, so it gets only one display.
	/// </summary>
	public void AddCard (FCard card)
	{
		if (!mCards.Contains (card)) {
			mCards.Add (card);
		}
	}

	public bool HasCards ()
	{
		return mCards.Count > 0;
	}

	/// <summary>
	/// Shows the queued cards in a row, over the pages on the HUD.
	/// </summary>
	public void StartCelebration ()
	{
		// The page may be started before the HUD has initialized it, and mDialog must exist before
		// any display is added to it.
		if (!Initialized) {
			Initialize ();
		}
		// Displays from an earlier celebration are disposed here so they do not pile up in
		// mDialog.
		foreach (FCardDisplay display in mDisplays) {
			display.DelayedDispose ();
		}
		mDisplays.Clear ();
		// Each slot is one display wide plus a 20-unit gap.
		float width = FCardDisplay.cDisplaySize.x + 20;
		// The row is centred on the screen. With 3 cards, x starts at -(3-1)*width/2 = -width,
		// then goes to 0 and +width. With no cards no display is added, but the page is still
		// pushed.
		float x = -(mCards.Count - 1) * width / 2;
		foreach (FCard card in mCards) {
			FCardDisplay display = new FCardDisplay (FApp.PlayerData.HumanPlayer, false, false);
			display.Init (null, null, -1, card, false, true);
			display.AddSimpleConstraintX (FCardDisplay.cDisplaySize.x, null, Sides.Center, Sides.Center, x);
			display.AddSimpleConstraintY (FCardDisplay.cDisplaySize.y, null, Sides.Middle, Sides.Middle, 0);
			mDialog.AddChild (display);
			display.EnableRevealAnimation (0.2f, 0);
			mDisplays.Add (display);
			x += width;
		}
		// Pushing comes after the displays are added, and ResizeChildren then applies their
		// constraints.
		FApp.HUD.PushPage (this);
		ResizeChildren ();
	}

	protected void HandleContinueButton (FUIButton button, FTouch touch)
	{
		// Emptying the queue means the next celebration shows only cards added after this one.
		mCards.Clear ();
		FApp.HUD.PopPage (this);
	}
}
