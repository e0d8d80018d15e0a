using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's screens over the world, on Futile's stage: it holds the pages, and puts them on and
/// takes them off. A page that darkens the pages below it goes over them; any other page takes their
/// place. It also names the HUD's font styles and sizes.
/// </summary>
public class FHUD : FNode
{
	public const string DefaultFontStyle = "Default";
	public const string DefaultTitleFontStyle = "Title";
	public const string DefaultStrokeFontStyle = "Stroke";
	public const string DefaultStrokeTitleFontStyle = "StrokeTitle";
	public const string DefaultButtonFontStyle = "Button";
	public const string DefaultButtonBGImage = "ButtonBG.png";
	public const float DefaultButtonPtSize = 32f;
	public const float DefaultButtonHeight = 80f;
	public const float BodyFontSize = 24f;
	public const float LargeFontSize = 32f;
	public const float DefaultStrokeFontSize = 16f;
	public const float Margin = 10f;
	public const float DefaultErrorMessageDuration = 3f;

	public FHUD ()
		: base ("HUD")
	{
		AddSimpleConstraintX (Futile.Screen.Width, null, Sides.Center, Sides.Center, 0);
		AddSimpleConstraintY (Futile.Screen.Height, null, Sides.Middle, Sides.Middle, 0);
		PageLoading = new FPageLoading ();
		PagePickAmbassador = new FPagePickAmbassador ("PickAmbassador");
		PageGame = new FPageGame ("Game");
		PagePause = new FPagePause ("Pause");
		PagePauseMini = new FPagePauseMini ("PauseMini");
		PageDebug = new FPageDebug ("Debug");
		PageWaitingForAd = new FPageWaitingForAd ("WaitingForAd");
		PageBattlegroundEditor = new FPageBattlegroundEditor ("BattlegroundEditor");
		PageInventory = new FPageInventory ("Inventory");
		PageCelebrateHeroUpgrade = new FPageCelebrateHeroUpgrade ("CelebrateHeroUpgrade");
		PageStoryPopup = new FPageStoryPopup ("StoryPopup");
		PageMetaMap = new FPageMetaMap ("MetaMap");
		PageGameOver = new FPageGameOver ("GameOver");
	}

	public FPageLoading PageLoading { get; set; }

	public FPagePickAmbassador PagePickAmbassador { get; set; }

	public FPageGame PageGame { get; set; }

	public FPagePause PagePause { get; set; }

	public FPagePauseMini PagePauseMini { get; set; }

	public FPageDebug PageDebug { get; set; }

	public FPageWaitingForAd PageWaitingForAd { get; set; }

	public FPageBattlegroundEditor PageBattlegroundEditor { get; set; }

	public FPageInventory PageInventory { get; set; }

	public FPageCelebrateHeroUpgrade PageCelebrateHeroUpgrade { get; set; }

	public FPageStoryPopup PageStoryPopup { get; set; }

	public FPageMetaMap PageMetaMap { get; set; }

	public FPageGameOver PageGameOver { get; set; }

	/// <summary>
	/// Made by the server session when it first needs it.
	/// </summary>
	public FPageMainMenu PageMainMenu { get; set; }


	/// <summary>
	/// Phones are the long, narrow screens; tablets are nearer square.
	/// </summary>
	public static bool isPhone ()
	{
		float longSide = Mathf.Max (Futile.Screen.PixelWidth, Futile.Screen.PixelHeight);
		float shortSide = Mathf.Min (Futile.Screen.PixelWidth, Futile.Screen.PixelHeight);
		return longSide > shortSide * 1.5f;
	}

	/// <summary>
	/// The pages on the HUD, the lowest first.
	/// </summary>
	public List<FUIPage> Pages
	{
		get {
			List<FUIPage> pages = new List<FUIPage> ();
			for (int i = 0; i < mChildNodes.Count; i++) {
				FUIPage page = mChildNodes [i] as FUIPage;
				if (page != null) {
					pages.Add (page);
				}
			}
			return pages;
		}
	}

	/// <summary>
	/// Puts the page on top. Unless it darkens the pages below, they leave.
	/// </summary>
	public void PushPage (FUIPage page)
	{
		if (!page.Initialized) {
			page.Initialize ();
		}
		if (!page.DarkenLowerPages) {
			foreach (FUIPage other in Pages) {
				if (other != page) {
					PopPage (other);
				}
			}
		}
		ShowPage (page, mChildNodes.Count);
	}

	/// <summary>
	/// Puts the page just under the page above, in place of the pages that were under it.
	/// </summary>
	public void PushPageUnder (FUIPage page, FUIPage above)
	{
		int index = mChildNodes.IndexOf (above);
		if (index < 0) {
			PushPage (page);
			return;
		}
		foreach (FUIPage other in Pages.GetRange (0, Pages.IndexOf (above))) {
			if (other != page) {
				PopPage (other);
			}
		}
		if (page.Container == this) {
			page.RemoveFromContainer ();
		}
		ShowPage (page, mChildNodes.IndexOf (above));
	}

	/// <summary>
	/// Takes the page off, through its transition out when it has one.
	/// </summary>
	public void PopPage (FUIPage page)
	{
		if (page.Container == this && !page.TransitionOut ()) {
			page.RemoveFromContainer ();
		}
	}

	/// <summary>
	/// With the frame-rate graph on (FConfig.ShowFPSGraph), the debug page stays over the other pages.
	/// The back button goes to the page on top of the others.
	/// </summary>
	protected override void HandleUpdate ()
	{
		base.HandleUpdate ();
		if (FConfig.ShowFPSGraph && mChildNodes.IndexOf (PageDebug) != mChildNodes.Count - 1) {
			ShowPage (PageDebug, mChildNodes.Count);
		}
		List<FUIPage> pages = Pages;
		pages.Remove (PageDebug);
		if (Input.GetKeyDown (KeyCode.Escape) && pages.Count > 0) {
			pages [pages.Count - 1].HandleAndroidBackButton ();
		}
	}

	protected void ShowPage (FUIPage page, int index)
	{
		if (!page.Initialized) {
			page.Initialize ();
		}
		if (page.Container == this) {
			page.RemoveFromContainer ();
			index = Mathf.Min (index, mChildNodes.Count);
		}
		AddChildAtIndex (page, index);
	}

	/// <summary>
	/// Opens a dialog with the message and an OK button, over the parent page when it is on the HUD,
	/// else on top.
	/// </summary>
	public FPageOkDialog OpenOkDialog (string title, string message, FUIPage parentPage, FPageOkDialog.Styles style = FPageOkDialog.Styles.Normal, FUIPage.TransitionStyles transitionStyle = FUIPage.TransitionStyles.Fade, FPageOkDialog.AndroidBackButtonType androidButtonType = FPageOkDialog.AndroidBackButtonType.Button0)
	{
		FPageOkDialog dialog = new FPageOkDialog ("OkDialog");
		dialog.TransitionStyle = transitionStyle;
		dialog.BackButtonType = androidButtonType;
		dialog.Initialize ();
		dialog.SetText (title, message, true);
		int index = (parentPage != null && parentPage.Container == this) ? mChildNodes.IndexOf (parentPage) + 1 : mChildNodes.Count;
		ShowPage (dialog, index);
		return dialog;
	}

	/// <summary>
	/// Opens a dialog with the message that stays until it is closed; it shows its button only when
	/// asked.
	/// </summary>
	public FPageOkDialog OpenWaitDialog (string title, string message, FUIPage parentPage, FPageOkDialog.Styles style, FUIPage.TransitionStyles transitionStyle, bool showButton)
	{
		FPageOkDialog dialog = OpenOkDialog (title, message, parentPage, style, transitionStyle);
		dialog.SetText (title, message, showButton);
		return dialog;
	}

	/// <summary>
	/// The icon of the castle level, as an unlock that is still to come shows it when locked.
	/// </summary>
	public string GetCastleLevelIcon (int castleLevel, bool locked)
	{
		return "CastleLevel" + castleLevel + (locked ? "Locked" : string.Empty) + ".png";
	}

	/// <summary>
	/// Nothing in the game starts rain over the HUD, so there is none to stop.
	/// </summary>
	public void StopRain ()
	{
	}

	/// <summary>
	/// Nothing in the game starts a victory firework over the HUD, so there is none to stop.
	/// </summary>
	public void StopVictoryFirework ()
	{
	}
}
