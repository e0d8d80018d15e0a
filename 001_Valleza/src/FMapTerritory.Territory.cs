using System.Collections.Generic;
using UnityEngine;
using Valleza.Server;

/// <summary>
/// A territory of the world map: the button of one campaign level. A tap opens its popup (laid out
/// by EnablePopupOld), whose Play or Fight button starts the level's battle, Forfeit pays the
/// occupier's ransom, and Rebuild opens a battleground for editing.
/// </summary>
public partial class FMapTerritory
{
	public static float cPopupTitlePtSize = 48f;
	protected static readonly Vector2 cPopupSize = new Vector2 (420f, 320f);
	protected static readonly Vector2 cPopupEntrySize = new Vector2 (380f, 72f);
	protected const float cPopupTitleHeight = 56f;
	protected static readonly Vector2 cPopupButtonSize = new Vector2 (160f, 48f);
	protected const float cButtonYOffset = 24f;
	protected const float cPopupRewardHeight = 32f;

	protected string mLevelName;
	protected FCampaignLevel mCampaignLevel;
	protected FSlicedSprite mPopupBG;
	protected FNode mPopupNodeBox;
	protected FUICollider mPopupCollider;
	protected FLabel mPopupTitle;
	protected FLabel mPopupDescription;
	protected FLabel mPopupLockedText;
	protected FNode mPopupEntriesNode;
	protected List<FNode> mPopupEntries = new List<FNode> ();
	protected FUIButton mPopupButton;
	protected FUIButton mRansomButton;
	protected FUIButton mCloseButton;
	protected FSprite mLevelIcon;
	protected FSprite mExclaimMark;
	protected FImpactEffect mObjectHighlight;
	protected FGameObjectWrapper mObjectHighlightWrapper;
	protected float mParticleDelayDecayTime;
	/// <summary>
	/// The index of the level's story set that the territory shows; -1 for none.
	/// </summary>
	public int mStoryEventToShow = -1;

	public string LevelName {
		get { return mLevelName; }
	}

	public FMapTerritory (FCampaignLevel level) : base ("Territory" + level.AlternateKey)
	{
		mCampaignLevel = level;
		mLevelName = level.AlternateKey;
		SetBackground ("Territory.png", true);
		HandleRelease += HandleTerritoryRelease;
	}

	protected void HandleTerritoryRelease (FUIButton button, FTouch touch)
	{
		EnablePopupOld ();
	}

	/// <summary>
	/// A territory to play: unlocked and not yet owned.
	/// </summary>
	public bool IsActive ()
	{
		return FApp.PlayerData.IsLevelUnlocked (mLevelName) && !mCampaignLevel.Owned;
	}

	public bool IsStoryLevel ()
	{
		return mCampaignLevel.IsStoryLevel;
	}

	public Vector3 GetPos ()
	{
		return new Vector3 (x, y, sortZ);
	}

	#region Popup

	/// <summary>
	/// The popup's background over the territory, in the territory's container, made once; the
	/// entries and reward rows of its last opening go.
	/// </summary>
	protected void EnablePopupBG ()
	{
		foreach (FNode entry in mPopupEntries) {
			entry.RemoveFromContainer ();
		}
		mPopupEntries.Clear ();
		if (mPopupBG == null) {
			mPopupBG = new FSlicedSprite ("TerritoryPopup", "VectorBox05.png");
			mPopupNodeBox = new FNode ("TerritoryPopupBox");
			mPopupNodeBox.AddSimpleConstraintX (cPopupSize.x, null, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
			mPopupNodeBox.AddSimpleConstraintY (cPopupSize.y, null, FNode.Sides.Top, FNode.Sides.Top, 0f, FNode.ScaleControls.All);
			mPopupBG.AddChild (mPopupNodeBox);
			mPopupCollider = new FUICollider ("TerritoryPopupCollider");
			mPopupBG.AddChild (mPopupCollider);
		}
		mPopupBG.AddSimpleConstraintX (cPopupSize.x, this, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
		mPopupBG.AddSimpleConstraintY (cPopupSize.y, this, FNode.Sides.Bottom, FNode.Sides.Top, 0f, FNode.ScaleControls.All);
		SetPopupColliderY (cPopupSize.y);
		if (Container != null && mPopupBG.Container != Container) {
			Container.AddChild (mPopupBG);
		}
	}

	public void DisablePopupOld ()
	{
		if (mPopupBG != null) {
			mPopupBG.RemoveFromContainer ();
		}
		if (mObjectHighlightWrapper != null) {
			mObjectHighlightWrapper.Dispose ();
			mObjectHighlightWrapper = null;
		}
	}

	/// <summary>
	/// The popup while it is open, else null.
	/// </summary>
	public FNode Popup {
		get { return mPopupBG != null && mPopupBG.Container != null ? mPopupBG : null; }
	}

	protected void SetPopupColliderY (float height)
	{
		mPopupCollider.SetSize (cPopupSize.x, height);
	}

	/// <summary>
	/// Moves the popup by as much as it sticks out of its container, so it is all seen.
	/// </summary>
	protected void PushPopupInsideContainer (FNode popup)
	{
		if (popup.Container == null || !popup.HasExtents || popup.Container.Width <= 0f || popup.Container.Height <= 0f) {
			return;
		}
		Rect extents = popup.Extents;
		float halfWidth = popup.Container.Width * 0.5f;
		float halfHeight = popup.Container.Height * 0.5f;
		float dx = Mathf.Max (0f, -halfWidth - extents.xMin) - Mathf.Max (0f, extents.xMax - halfWidth);
		float dy = Mathf.Max (0f, -halfHeight - extents.yMin) - Mathf.Max (0f, extents.yMax - halfHeight);
		popup.Position = popup.Position + new Vector2 (dx, dy);
	}

	/// <summary>
	/// An owned territory's popup: its name, that it is the player's, and a button to play it again.
	/// </summary>
	protected void EnableUpgradePopup ()
	{
		string title = mCampaignLevel.VisibleName (FWorld.MapSubtype.None);
		if (mPopupTitle == null) {
			mPopupTitle = new FLabel (FHUD.DefaultTitleFontStyle, title, 36f, true, FLabel.cMinPointSize);
		}
		mPopupTitle.Text = title;
		mPopupTitle.AddSimpleConstraintX (cPopupSize.x * 0.9f, null, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
		mPopupTitle.AddSimpleConstraintY (cPopupTitleHeight, null, FNode.Sides.Top, FNode.Sides.Top, -10f, FNode.ScaleControls.All);
		mPopupNodeBox.AddChild (mPopupTitle);
		string owned = FLoc.GetString ("MetaMap.Owned", false);
		if (mPopupDescription == null) {
			mPopupDescription = new FLabel (FHUD.DefaultFontStyle, owned, 24f, true, FLabel.cMinPointSize);
		}
		mPopupDescription.Text = owned;
		mPopupDescription.AddSimpleConstraintX (cPopupSize.x * 0.9f, null, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
		mPopupDescription.AddSimpleConstraintY (cPopupEntrySize.y, mPopupTitle, FNode.Sides.Bottom, FNode.Sides.Top, -10f, FNode.ScaleControls.All);
		mPopupNodeBox.AddChild (mPopupDescription);
		if (mPopupButton == null) {
			mPopupButton = new FUIButton ("LevelPopupAction");
			mPopupButton.SetBackground (FHUD.DefaultButtonBGImage, true);
			mPopupButton.HandleRelease += HandlePlayButton;
			mPopupButton.SetText (FLoc.GetString ("ReplayButton", false), FHUD.DefaultTitleFontStyle, 24f, 6f);
		}
		mPopupButton.AddSimpleConstraintX (cPopupButtonSize.x, null, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
		mPopupButton.AddSimpleConstraintY (cPopupButtonSize.y + 10f, null, FNode.Sides.Bottom, FNode.Sides.Center, cButtonYOffset, FNode.ScaleControls.All);
		mPopupBG.AddChild (mPopupButton);
	}

	/// <summary>
	/// A battleground's name, and the level its buildings have reached.
	/// </summary>
	protected void GetBuildableTitle (out string title, out string subtitle)
	{
		title = mCampaignLevel.VisibleName (FWorld.MapSubtype.None);
		FLevelInfo info = FApp.PlayerData.GetLevelInfo (mCampaignLevel.AlternateKey, false);
		subtitle = FLoc.Format ("Battleground.Level", info.BuildableLevel + 1);
	}

	/// <summary>
	/// A row for each reward, under the node, with its count; the size the rows take.
	/// </summary>
	protected Vector2 AddResourceRewardsToPopup (Dictionary<string, int> loot, FNode under)
	{
		FNode relativeTo = under;
		foreach (KeyValuePair<string, int> reward in loot) {
			FLabel row = new FLabel (FHUD.DefaultFontStyle, reward.Key + " x" + reward.Value, 24f, true, FLabel.cMinPointSize);
			row.AddSimpleConstraintX (cPopupEntrySize.x, null, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
			row.AddSimpleConstraintY (cPopupRewardHeight, relativeTo, FNode.Sides.Top, FNode.Sides.Bottom, 0f, FNode.ScaleControls.All);
			mPopupNodeBox.AddChild (row);
			mPopupEntries.Add (row);
			relativeTo = row;
		}
		return new Vector2 (0f, loot.Count * cPopupRewardHeight);
	}

	#endregion

	#region Buttons

	/// <summary>
	/// Starts the level's battle: a story level as a story, which tells the first of its story sets
	/// whose requirements the player meets; any other as a town.
	/// </summary>
	protected void HandlePlayButton (FUIButton button, FTouch touch)
	{
		DisablePopupOld ();
		FWorld.StartLevel (mCampaignLevel, mCampaignLevel.IsStoryLevel ? FWorld.MapSubtype.Story : FWorld.MapSubtype.Town);
		if (mCampaignLevel.IsStoryLevel) {
			mStoryEventToShow = mCampaignLevel.StoryEventSets.FindIndex (set => set.CheckRequirements (new FLootContext (FApp.PlayerData.HumanPlayer)));
			if (mStoryEventToShow >= 0) {
				FApp.HUD.PageStoryPopup.ShowStory (mCampaignLevel.StoryEventSets [mStoryEventToShow]);
			}
		}
	}

	protected void HandleEditButton (FUIButton button, FTouch touch)
	{
		DisablePopupOld ();
		FWorld.StartLevel (mCampaignLevel, FWorld.MapSubtype.BattlegroundEdit);
	}

	/// <summary>
	/// Pays the occupier's ransom, which frees the territory.
	/// </summary>
	protected void HandleRansomRelease (FUIButton button, FTouch touch)
	{
		DisablePopupOld ();
		FServer.Player.PayRansom (mCampaignLevel.AlternateKey, null);
	}

	#endregion

	#region Animation tags

	/// <summary>
	/// The territory's model plays its sounds and spawns its effects where it stands.
	/// </summary>
	public void FireTag (FAnimTag tag)
	{
		FAnimTagSound sound = tag as FAnimTagSound;
		if (sound != null) {
			FApp.SoundManager.PlaySoundSet (sound.SoundSetName);
		}
		FAnimTagSpawn spawn = tag as FAnimTagSpawn;
		if (spawn != null) {
			FImpactEffect.ProcessSpawnTag (spawn, GetPos (), Quaternion.identity);
		}
	}

	public void FireLoopTag (int actionID)
	{
	}

	public void FireEndTag (int actionID)
	{
	}

	#endregion
}
