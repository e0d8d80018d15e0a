using Valleza.Server;

/// <summary>
/// The title page: its Play button leads to the world map once the server session is established,
/// and it tells the player when the connection is lost.
/// </summary>
public class FPageMainMenu : FUIPage
{
	protected FUIButton mPlayButton;

	protected FLabel mStatusText;

	public FPageMainMenu (string name)
		: base (name)
	{
	}

	public override void Initialize ()
	{
		base.Initialize ();
		mPlayButton = new FUIButton ("MainMenuPlay");
		mPlayButton.SetBackground (FHUD.DefaultButtonBGImage, false);
		mPlayButton.SetText (FLoc.GetString ("MainMenu.Play"), FHUD.DefaultButtonFontStyle, FHUD.DefaultButtonPtSize, 14);
		mPlayButton.HandleRelease += HandlePlayButton;
		mPlayButton.AddSimpleConstraintX (350, null, Sides.Center, Sides.Center, 0);
		mPlayButton.AddSimpleConstraintY (FHUD.DefaultButtonHeight, null, Sides.Bottom, Sides.Bottom, 150);
		AddChild (mPlayButton);
		mStatusText = new FLabel (FHUD.DefaultFontStyle, string.Empty, FHUD.BodyFontSize);
		mStatusText.AddSimpleConstraintX (600, null, Sides.Center, Sides.Center, 0);
		mStatusText.AddSimpleConstraintY (40, null, Sides.Bottom, Sides.Bottom, 80);
		AddChild (mStatusText);
		UpdateButtonState ();
	}

	/// <summary>
	/// Play is enabled once the session is established, and once it failed, to sign in again; the status line
	/// names the session's state.
	/// </summary>
	public void UpdateButtonState ()
	{
		mPlayButton.Enable (FServer.HaveEstablished || FServer.CurrentEstablishState == FServer.EstablishState.Failed);
		mStatusText.Text = FLoc.GetString ("MainMenu.Server." + FServer.CurrentEstablishState);
	}

	/// <summary>
	/// Brings the player back to the main menu, saying why; told not to, it signs in again by itself.
	/// </summary>
	public void HandleConnectionLost (FServer.ConnectionLostReason reason, bool skipDialog)
	{
		FApp.HUD.PushPage (this);
		UpdateButtonState ();
		if (skipDialog) {
			FServer.Reconnect ();
		} else {
			FApp.HUD.OpenOkDialog (FLoc.GetString ("ConnectionLost.Title"), FLoc.GetString ("ConnectionLost." + reason), this);
		}
	}

	protected void HandlePlayButton (FUIButton button, FTouch touch)
	{
		if (!FServer.HaveEstablished) {
			FServer.Reconnect ();
			return;
		}
		FApp.HUD.PushPage (FApp.HUD.PageMetaMap);
	}
}
