using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The page over a battle: the squads' power UI, a badge for each of the human player's heroes up
/// the screen's left edge, and messages shown for a while at the screen's centre.
/// </summary>
public class FPageGame : FUIPage
{
	protected FNode mSquadPowerUI;

	protected List<FUIHeroBadge> mHeroBadges = new List<FUIHeroBadge> ();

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

	public override void HandleAddedToStage ()
	{
		base.HandleAddedToStage ();
		SyncHeroBadges ();
	}

	public override void HandleRemovedFromStage ()
	{
		base.HandleRemovedFromStage ();
		foreach (FUIHeroBadge badge in mHeroBadges) {
			badge.DelayedDispose ();
		}
		mHeroBadges.Clear ();
	}

	protected override void HandleUpdate ()
	{
		base.HandleUpdate ();
		SyncHeroBadges ();
	}

	/// <summary>
	/// Gives each living hero of the human player that has no badge the first badge free of a
	/// living hero, or a new one above the others; a badge is selected while its hero is.
	/// </summary>
	protected void SyncHeroBadges ()
	{
		FWorld world = FApp.World;
		if (world == null || world.ControlPlayer == null) {
			return;
		}
		foreach (FSquad squad in world.Squads) {
			if (squad.Player != world.ControlPlayer || !squad.Type.Badged || !squad.Alive || squad.BadgeID >= 0) {
				continue;
			}
			FUIHeroBadge badge = mHeroBadges.Find (b => b.Hero == null || !b.Hero.Alive);
			if (badge == null) {
				badge = new FUIHeroBadge ();
				badge.Offset = new Vector2 (FUIHeroBadge.cSize.x / 2 - Futile.Screen.HalfWidth + FUIHeroBadge.cEdgeMargin.x, FUIHeroBadge.cEdgeMargin.y + mHeroBadges.Count * (FUIHeroBadge.cSize.y + FUIHeroBadge.cEdgeSpacing.y));
				badge.Initialize (mHeroBadges.Count);
				mSquadPowerUI.AddChild (badge);
				mHeroBadges.Add (badge);
			}
			badge.SetHero (squad, null, world.SelectedSquads.Contains (squad));
		}
		foreach (FUIHeroBadge badge in mHeroBadges) {
			if (badge.Hero != null && world.SelectedSquads.Contains (badge.Hero)) {
				badge.Select ();
			} else {
				badge.Unselect ();
			}
		}
	}

	public void ShowSquadPowerUI (bool show)
	{
		mSquadPowerUI.Visible = show;
	}
}
