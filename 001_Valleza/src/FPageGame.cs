using UnityEngine;

/// <summary>
/// The page over a battle: the squads' power UI, and messages shown for a while at the screen's
/// centre.
/// </summary>
public class FPageGame : FUIPage
{
	protected FNode mSquadPowerUI;

	protected FLabel mCenterMessage;

	public FPageGame (string name)
		: base (name)
	{
	}

	public override void Initialize ()
	{
		base.Initialize ();
		mSquadPowerUI = new FNode ("SquadPowerUI");
		AddChild (mSquadPowerUI);
		mCenterMessage = new FLabel ("CenterMessage", FHUD.DefaultStrokeTitleFontStyle, string.Empty, FHUD.LargeFontSize);
		mCenterMessage.ClipAndWrap (true);
		mCenterMessage.AddSimpleConstraintX (Futile.Screen.Width - 100, null, Sides.Center, Sides.Center, 0);
		mCenterMessage.AddSimpleConstraintY (120, null, Sides.Middle, Sides.Middle, 0);
		mCenterMessage.Visible = false;
		AddChild (mCenterMessage);
	}

	/// <summary>
	/// Shows the message for the duration, then fades it out.
	/// </summary>
	public void CenterScreenMessage (string message, Color color, float duration)
	{
		mCenterMessage.StopAllActions ();
		mCenterMessage.Text = message;
		mCenterMessage.Color = color;
		mCenterMessage.Alpha = 1;
		mCenterMessage.Visible = true;
		mCenterMessage.AddAction (new FNodeActionSequence (new FNodeActionDelay (duration), new FNodeActionTweenPropertyToFloat (0.3f, "Alpha", 0f, GoEaseType.Linear), new FNodeActionCallMethod (() => mCenterMessage.Visible = false, false)));
	}

	public void ShowSquadPowerUI (bool show)
	{
		mSquadPowerUI.Visible = show;
	}
}
