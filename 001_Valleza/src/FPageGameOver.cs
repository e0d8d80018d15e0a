/*
 * Builds and animates the results page shown when a match ends. Layout creates any missing nodes,
 * reusing existing ones, and attaches constraints. HandleAddedToStage picks victory or defeat
 * text, rebuilds the rewards display and schedules a staged reveal through SetupPageAnim. Callers
 * pass loot through SetEarnedRewards, and for FVP matches the opponent and rally cards through
 * SetFVPData, before the page goes on stage, because FillOutWinItems and its helpers read those
 * fields. FVP maps show seven objective icons tinted by outcome above a three-slot rewards column;
 * other maps show a strip of earned items that pop in one after another. Leaving the stage drops
 * the opponent data, destroys effect nodes, fades ambient sound and deactivates the world object.
 */
using Valleza.Analytics;
using Valleza.Analytics.Events;
using Valleza.Server.Data;
using static Valleza.Shared.Data.Player;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Page class that keeps every display node in a field. Because each node is created only when its
/// field is null, Layout can run more than once and reuse the same nodes.
/// </summary>
public class FPageGameOver : FUIPage {
	/// <summary>
	/// Recomputed on every Layout call from the current world's finish state. It then chooses the
	/// title, the description and which effect prefabs are used, victory or defeat.
	/// </summary>
	protected bool InWinState { get; set; }

	/// <summary>
	/// Covers the whole screen; Layout floors the screen width and height to whole numbers before
	/// sizing it.
	/// </summary>
	protected FUICollider mCollider;
	/// <summary>
	/// Container that TransitionIn animates when the page is shown. The title, description, rewards
	/// background and continue button hang from it; the objectives frame is attached to the page
	/// itself.
	/// </summary>
	protected FNode       mDialog;

	protected FSlicedSprite mBackground;

	// ALIGNMENT
	protected FNode  mTitleNode;
	protected FLabel mTitleText;

	// OBJECTIVES
	protected FNode mObjectivesFrame;

	/// <summary>
	/// Each objective has an icon and a wrapped caption. FillOutWinItems tints the icon with
	/// cSuccessColor or cFailureColor to show the outcome; it does not swap in a completed sprite.
	/// </summary>
	protected FSprite mKeepDestroyedIcon;
	protected FLabel  mKeepDestroyedText;
	protected FNode   mKeepDestroyedCompleteFX;

	protected FSprite mDefensesDestroyedIcon;
	protected FLabel  mDefensesDestroyedText;
	protected FNode   mDefensesDestroyedCompleteFX;

	protected FSprite mTotalDestructionIcon;
	protected FLabel  mTotalDestructionText;
	protected FNode   mTotalDestructionCompleteFX;

	protected FSprite mAllHeroesSurviveIcon;
	protected FLabel  mAllHeroesSurviveText;
	protected FNode   mAllHeroesSurviveCompleteFX;

	protected FSprite mSpeedyVictoryIcon;
	protected FLabel  mSpeedyVictoryText;
	protected FNode   mSpeedyVictoryCompleteFX;

	protected FSprite mWarehouseDestroyedIcon;
	protected FLabel  mWarehouseDestroyedText;
	protected FNode   mWarehouseCompleteFX;

	protected FSprite mGoldVaultDestroyedIcon;
	protected FLabel  mGoldVaultDestroyedText;
	protected FNode   mGoldVaultDestroyedCompleteFX;


	// DESCRIPTION
	protected FLabel         mDescriptionText;
	// ITEMS
	protected FSlicedSprite  mRewardsBG1;
	/// <summary>
	/// Fixed, non-scrolling column of three reward slots, used only on FVP maps.
	/// </summary>
	protected FUIScrollList  mPvpRewards;
	/// <summary>
	/// Horizontally scrolling strip of earned cards, recipes and resources, used on every map type
	/// other than FVP.
	/// </summary>
	protected FUIScrollList  mItems;

	// PVP
	protected FLabel mPvpResultsHeader;
	/// <summary>
	/// Left and right column headers placed inside mPvpRewards; FillOutWinItems hides both on
	/// non-FVP maps.
	/// </summary>
	protected FLabel mPvpLootHeader;

	// ZERO ITEMS
	protected FLabel mNoResourcesText;

	// Special Reward MESSAGES
	protected FLabel mSpecialMessageText;

	// BG 1 Actions
	protected Action mBG1Action;

	// FX
	protected FNode mItemsFX;
	/// <summary>
	/// Effect nodes are created the first time their effect runs during a show.
	/// HandleRemovedFromStage destroys them and sets them to null, so every show creates fresh
	/// ones.
	/// </summary>
	protected FNode mPvpRewardsFX;
	protected FNode mPvpLootFX;
	protected FNode mTitleFX;

	// BUTTONS
	protected FUIButton mContinueButton;

	// LOOT STUFF
	protected List<FPvpRewardInfo> mRewardInfo;
	protected List<FPvpLootInfo>   mLootInfo;
	/// <summary>
	/// Set by SetEarnedRewards. SetupItemRewards reads its cards, recipes and resources without a
	/// null check, so it has to be set before a non-FVP page is shown.
	/// </summary>
	protected FMatchLootCollection mMatchLoot;
	/// <summary>
	/// Set by SetFVPData and cleared on removal. Its candidate id seeds the rally bonus estimate,
	/// and its human opponent can supply a recipe to steal.
	/// </summary>
	protected FCandidateOpponent   mCandidateOpponent;
	/// <summary>
	/// Card ids copied in SetFVPData, or null when none were given; SetupPvpRewardsAndLoot treats
	/// null the same as an empty list.
	/// </summary>
	protected List<string>         mRallyingCards;
	
	// statics
	protected const float cMaxNumPvpRewardsToDisplay = 3.0f;
	/// <summary>
	/// Padding added on each axis around a card display to make one item slot (cSlotSize).
	/// </summary>
	protected const float cSpacing = 18.0f;
	protected static readonly Vector2 cBackgroundSize = new Vector2(800, 450);
	protected static readonly Vector2 cItemSize = new Vector2(660,170);
	/// <summary>
	/// Width of one rewards slot; height of three stacked slots plus 20. For a slot height h, the
	/// height is 3h + 20.
	/// </summary>
	protected static readonly Vector2 cPvpRewardsContainerSize = new Vector2(FPvpRewardsSlot.cRewardsSlotSize.x,FPvpRewardsSlot.cRewardsSlotSize.y*cMaxNumPvpRewardsToDisplay+20);
	/// <summary>
	/// Background for the rewards column, 20 larger than the column on each axis.
	/// </summary>
	protected static readonly Vector2 cItemBGSize = new Vector2(cPvpRewardsContainerSize.x + 20, cPvpRewardsContainerSize.y + 20);
	/// <summary>
	/// Width and height of one item in the strip; SetupItemRewards and AnimateWinItems divide the
	/// 660-wide strip by it to get a shrink factor.
	/// </summary>
	protected static readonly Vector2 cSlotSize = new Vector2(FCardDisplay.cDisplaySize.x + cSpacing,FCardDisplay.cDisplaySize.y + cSpacing);
	protected static readonly Vector2 cTitleItemSize = new Vector2(198, 128);
	/// <summary>
	/// Tint for objectives that were achieved; cFailureColor, pure red, marks the ones that were
	/// missed.
	/// </summary>
	protected static readonly Color   cSuccessColor  = new Color(1.0f, 0.92f, 0.016f);
	protected static readonly Color   cFailureColor  = new Color(1.0f, 0.0f, 0.0f);
	protected static readonly Vector2 cObjectivesIconSize = new Vector2(128, 128);

	public FPageGameOver(String name) : base(name) { }

	/// <summary>
	/// Sets the page's presentation options and builds the node tree once through Layout, using
	/// percent-of-layout sizing.
	/// </summary>
	public override void Initialize() {
		base.Initialize();
		DarkenLowerPages = true;

		TransitionStyle = TransitionStyles.Fade;

		Layout(LayoutStyles.PercentOfLayoutSize);

		TransitionDialogInTime = 0.4f;
	}

	/// <summary>
	/// Creates any missing nodes, then re-adds constraints and reparents every node on each call.
	/// Every objective node is left hidden here; FillOutWinItems shows them on FVP maps. InWinState
	/// is also reset here, so it reflects the world as it was at the last layout, not when the page
	/// was created.
	/// </summary>
	public override void Layout(LayoutStyles style) {
		base.Layout(style);

		if (null == mCollider) {
			mCollider = new FUICollider("GameOverCollider");
		}

		// Collider spans the whole screen and is centred on both axes.
		mCollider.SetSize(Mathf.FloorToInt(Futile.Screen.Width), Mathf.FloorToInt(Futile.Screen.Height));

		mCollider.AddSimpleConstraintX(Futile.Screen.Width, null, Sides.Center, Sides.Center, 0);
		mCollider.AddSimpleConstraintY(Futile.Screen.Height, null, Sides.Middle, Sides.Middle, 0);

		AddChild(mCollider);

		if (null == mBackground) {
			mBackground = new FSlicedSprite("GameOverBackground", "BGTrans.png");
		}

		// Background is 100 larger than the screen on each axis and centred, so it reaches 50 past
		// every edge.
		mBackground.AddSimpleConstraintX(Futile.Screen.Width + 100, null, Sides.Center, Sides.Center, 0);
		mBackground.AddSimpleConstraintY(Futile.Screen.Height + 100, null, Sides.Middle, Sides.Middle, 0);

		AddChild(mBackground);

		InWinState = false;
		// Counts as a win only when a world exists and its finish state is Win; with a null world
		// the page stays in the defeat state.
		if (null != FApp.World && FApp.World.GameFinishState == FWorld.OverStates.Win) {
			InWinState = true;
		}

		if (null == mDialog) {
			mDialog = new FNode("GameOverDialog");
		}

		mDialog.AddSimpleConstraintX(Futile.Screen.Width, null, Sides.Center, Sides.Center, 0);
		mDialog.AddSimpleConstraintY(Futile.Screen.Height, null, Sides.Middle, Sides.Middle, 0);
		AddChild(mDialog);

		// set up top container
		FNode topNode = null;
		// With no top letterbox bar on stage, the title is constrained to the page with a -75
		// shift. When the bar is showing, the title anchors to the bar with a shift of zero.
		float topShift = -75;
		if (null != mLetterboxTopBar && mLetterboxTopBar.OnStage) {
			topNode = mLetterboxTopBar;
			topShift = 0;
		}

		if (null == mTitleNode) {
			mTitleNode = new FNode("TitleNode");
		}

		mTitleNode.AddSimpleConstraintX(580, null, Sides.Center, Sides.Center, 0);
		mTitleNode.AddSimpleConstraintY(70, topNode, Sides.Top, Sides.Middle, topShift);

		mDialog.AddChild(mTitleNode);

		if (null == mTitleText) {
			// Placeholder text; HandleAddedToStage replaces it with the localized victory or
			// defeat title.
			mTitleText = new FLabel(FHUD.DefaultTitleFontStyle, "Game Over", 48, true);
		}

		mTitleText.AddSimpleConstraintX(580, null, Sides.Center, Sides.Center, 0);
		mTitleText.AddSimpleConstraintY(70, null, Sides.Middle, Sides.Middle, 0);

		mTitleNode.AddChild(mTitleText);

		// Objectives
		if (null == mObjectivesFrame) {
			mObjectivesFrame = new FNode("ObjectivesFrame");
		}

		// curX moves across the objectives frame one icon width (128) at a time, so the seven
		// icons start at 0, 128, 256, and so on up to 768.
		float curX = 0;
		// Height given to each caption box below its icon; it also feeds into the frame's total
		// height.
		float bottomShift = 60.0f;
		if (null == mKeepDestroyedIcon) {
			mKeepDestroyedIcon = new FSprite("KeepDestroyedIcon", "PvpKeepDestroyedIncomplete.png");
		}

		mKeepDestroyedIcon.AddSimpleConstraintX(cObjectivesIconSize.x, mObjectivesFrame, Sides.Left, Sides.Left, curX);
		mKeepDestroyedIcon.AddSimpleConstraintY(cObjectivesIconSize.y, mObjectivesFrame, Sides.Top, Sides.Top);
		mKeepDestroyedIcon.Visible = false; // Initially setting off stage. Note that this state is persisted until HandleAdded
		mObjectivesFrame.AddChild(mKeepDestroyedIcon);

		if (null == mKeepDestroyedText) {
			mKeepDestroyedText = new FLabel(FHUD.DefaultStrokeFontStyle, FLoc.GetString("PvpObjectives.KeepDestroyed"), 20, true);
		}

		mKeepDestroyedText.ClipAndWrap(true); // Deliberately force wrap and completely force within x-bounds
		mKeepDestroyedText.Visible = false; // Initially setting off stage. Note that this state is persisted until HandleAdded
		mKeepDestroyedText.JustificationY = Sides.Top;
		mKeepDestroyedText.AddSimpleConstraintX(cObjectivesIconSize.x, mKeepDestroyedIcon, Sides.Center, Sides.Center, 0);
		mKeepDestroyedText.AddSimpleConstraintY(bottomShift, mKeepDestroyedIcon, Sides.Bottom, Sides.Top, 20);
		mObjectivesFrame.AddChild(mKeepDestroyedText);
	
		curX += cObjectivesIconSize.x;
		if (null == mDefensesDestroyedIcon) {
			mDefensesDestroyedIcon = new FSprite("DefensesDestroyedIcon", "PvpDefensesDestroyedIncomplete.png");
		}

		mDefensesDestroyedIcon.AddSimpleConstraintX(cObjectivesIconSize.x, mObjectivesFrame, Sides.Left, Sides.Left, curX);
		mDefensesDestroyedIcon.AddSimpleConstraintY(cObjectivesIconSize.y, mObjectivesFrame, Sides.Top, Sides.Top);
		mDefensesDestroyedIcon.Visible = false; // Initially setting off stage. Note that this state is persisted until HandleAdded
		mObjectivesFrame.AddChild(mDefensesDestroyedIcon);

		if (null == mDefensesDestroyedText) {
			mDefensesDestroyedText = new FLabel(FHUD.DefaultStrokeFontStyle, FLoc.GetString("PvpObjectives.DefensesDestroyed"), 20, true);
		}

		mDefensesDestroyedText.ClipAndWrap(true); // Deliberately force wrap and completely force within x-bounds
		mDefensesDestroyedText.Visible = false; // Initially setting off stage. Note that this state is persisted until HandleAdded
		mDefensesDestroyedText.JustificationY = Sides.Top;
		mDefensesDestroyedText.AddSimpleConstraintX(cObjectivesIconSize.x, mDefensesDestroyedIcon, Sides.Center, Sides.Center, 0);
		mDefensesDestroyedText.AddSimpleConstraintY(bottomShift, mDefensesDestroyedIcon, Sides.Bottom, Sides.Top, 20);
		mObjectivesFrame.AddChild(mDefensesDestroyedText);

		curX += cObjectivesIconSize.x;
		if (null == mTotalDestructionIcon) {
			mTotalDestructionIcon = new FSprite("TotalDestructionIcon", "PvpTotalDestructionIncomplete.png");
		}

		mTotalDestructionIcon.AddSimpleConstraintX(cObjectivesIconSize.x, mObjectivesFrame, Sides.Left, Sides.Left, curX);
		mTotalDestructionIcon.AddSimpleConstraintY(cObjectivesIconSize.y, mObjectivesFrame, Sides.Top, Sides.Top);
		mTotalDestructionIcon.Visible = false; // Initially setting off stage. Note that this state is persisted until HandleAdded
		mObjectivesFrame.AddChild(mTotalDestructionIcon);

		if (null == mTotalDestructionText) {
			mTotalDestructionText = new FLabel(FHUD.DefaultStrokeFontStyle, FLoc.GetString("PvpObjectives.TotalDestruction"), 20, true);
		}

		mTotalDestructionText.ClipAndWrap(true); // Deliberately force wrap and completely force within x-bounds
		mTotalDestructionText.Visible = false; // Initially setting off stage. Note that this state is persisted until HandleAdded
		mTotalDestructionText.JustificationY = Sides.Top;
		mTotalDestructionText.AddSimpleConstraintX(cObjectivesIconSize.x, mTotalDestructionIcon, Sides.Center, Sides.Center, 0);
		mTotalDestructionText.AddSimpleConstraintY(bottomShift, mTotalDestructionIcon, Sides.Bottom, Sides.Top, 20);
		mObjectivesFrame.AddChild(mTotalDestructionText);

		curX += cObjectivesIconSize.x;
		if (null == mAllHeroesSurviveIcon) {
			mAllHeroesSurviveIcon = new FSprite("AllHeroesSurviveIcon", "PvpAllHeroesSurviveIncomplete.png");
		}

		mAllHeroesSurviveIcon.AddSimpleConstraintX(cObjectivesIconSize.x, mObjectivesFrame, Sides.Left, Sides.Left, curX);
		mAllHeroesSurviveIcon.AddSimpleConstraintY(cObjectivesIconSize.y, mObjectivesFrame, Sides.Top, Sides.Top);
		mAllHeroesSurviveIcon.Visible = false; // Initially setting off stage. Note that this state is persisted until HandleAdded
		mObjectivesFrame.AddChild(mAllHeroesSurviveIcon);

		if (null == mAllHeroesSurviveText) {
			mAllHeroesSurviveText = new FLabel(FHUD.DefaultStrokeFontStyle, FLoc.GetString("PvpObjectives.AllHeroesSurvive"), 20, true);
		}

		mAllHeroesSurviveText.ClipAndWrap(true); // Deliberately force wrap and completely force within x-bounds
		mAllHeroesSurviveText.Visible = false; // Initially setting off stage. Note that this state is persisted until HandleAdded
		mAllHeroesSurviveText.JustificationY = Sides.Top;
		mAllHeroesSurviveText.AddSimpleConstraintX(cObjectivesIconSize.x, mAllHeroesSurviveIcon, Sides.Center, Sides.Center, 0);
		mAllHeroesSurviveText.AddSimpleConstraintY(bottomShift, mAllHeroesSurviveIcon, Sides.Bottom, Sides.Top, 20);
		mObjectivesFrame.AddChild(mAllHeroesSurviveText);

		curX += cObjectivesIconSize.x;
		if (null == mSpeedyVictoryIcon) {
			mSpeedyVictoryIcon = new FSprite("SpeedyVictoryIcon", "PvpSpeedyVictoryIncomplete.png");
		}

		mSpeedyVictoryIcon.AddSimpleConstraintX(cObjectivesIconSize.x, mObjectivesFrame, Sides.Left, Sides.Left, curX);
		mSpeedyVictoryIcon.AddSimpleConstraintY(cObjectivesIconSize.y, mObjectivesFrame, Sides.Top, Sides.Top);
		mSpeedyVictoryIcon.Visible = false; // Initially setting off stage. Note that this state is persisted until HandleAdded
		mObjectivesFrame.AddChild(mSpeedyVictoryIcon);

		if (null == mSpeedyVictoryText) {
			mSpeedyVictoryText = new FLabel(FHUD.DefaultStrokeFontStyle, FLoc.GetString("PvpObjectives.SpeedyVictory"), 20, true);
		}

		mSpeedyVictoryText.ClipAndWrap(true); // Deliberately force wrap and completely force within x-bounds
		mSpeedyVictoryText.Visible = false; // Initially setting off stage. Note that this state is persisted until HandleAdded
		mSpeedyVictoryText.JustificationY = Sides.Top;
		mSpeedyVictoryText.AddSimpleConstraintX(cObjectivesIconSize.x, mSpeedyVictoryIcon, Sides.Center, Sides.Center, 0);
		mSpeedyVictoryText.AddSimpleConstraintY(bottomShift, mSpeedyVictoryIcon, Sides.Bottom, Sides.Top, 20);
		mObjectivesFrame.AddChild(mSpeedyVictoryText);

		curX += cObjectivesIconSize.x;
		if (null == mWarehouseDestroyedIcon) {
			mWarehouseDestroyedIcon = new FSprite("WarehouseDestroyedIcon", "PvpWaresDestroyedIncomplete.png");
		}

		mWarehouseDestroyedIcon.AddSimpleConstraintX(cObjectivesIconSize.x, mObjectivesFrame, Sides.Left, Sides.Left, curX);
		mWarehouseDestroyedIcon.AddSimpleConstraintY(cObjectivesIconSize.y, mObjectivesFrame, Sides.Top, Sides.Top);
		mWarehouseDestroyedIcon.Visible = false; // Initially setting off stage. Note that this state is persisted until HandleAdded
		mObjectivesFrame.AddChild(mWarehouseDestroyedIcon);

		if (null == mWarehouseDestroyedText) {
			mWarehouseDestroyedText = new FLabel(FHUD.DefaultStrokeFontStyle, FLoc.GetString("Defense.Warehouse.VisibleName"), 20, true);
		}

		mWarehouseDestroyedText.ClipAndWrap(true); // Deliberately force wrap and completely force within x-bounds
		mWarehouseDestroyedText.Visible = false; // Initially setting off stage. Note that this state is persisted until HandleAdded
		mWarehouseDestroyedText.JustificationY = Sides.Top;
		mWarehouseDestroyedText.AddSimpleConstraintX(cObjectivesIconSize.x, mWarehouseDestroyedIcon, Sides.Center, Sides.Center, 0);
		mWarehouseDestroyedText.AddSimpleConstraintY(bottomShift, mWarehouseDestroyedIcon, Sides.Bottom, Sides.Top, 20);
		mObjectivesFrame.AddChild(mWarehouseDestroyedText);

		curX += cObjectivesIconSize.x;
		if (null == mGoldVaultDestroyedIcon) {
			// Starts with the gold sprite and gold caption. FillOutWinItems switches both to the
			// mana version when the level lists a Mana resource building.
			mGoldVaultDestroyedIcon = new FSprite("GoldVaultDestroyedIcon", "PvpGoldDestroyedIncomplete.png");
		}

		// Destroy Gold/Mana Well
		mGoldVaultDestroyedIcon.AddSimpleConstraintX(cObjectivesIconSize.x, mObjectivesFrame, Sides.Left, Sides.Left, curX);
		mGoldVaultDestroyedIcon.AddSimpleConstraintY(cObjectivesIconSize.y, mObjectivesFrame, Sides.Top, Sides.Top);
		mGoldVaultDestroyedIcon.Visible = false; // Initially setting off stage. Note that this state is persisted until HandleAdded
		mObjectivesFrame.AddChild(mGoldVaultDestroyedIcon);

		if (null == mGoldVaultDestroyedText) {
			mGoldVaultDestroyedText = new FLabel(FHUD.DefaultStrokeFontStyle, FLoc.GetString("Defense.GoldMine.VisibleName"), 20, true);
		}

		mGoldVaultDestroyedText.ClipAndWrap(true); // Deliberately force wrap and completely force within x-bounds
		mGoldVaultDestroyedText.Visible = false; // Initially setting off stage. Note that this state is persisted until HandleAdded
		mGoldVaultDestroyedText.JustificationY = Sides.Top;
		mGoldVaultDestroyedText.AddSimpleConstraintX(cObjectivesIconSize.x, mGoldVaultDestroyedIcon, Sides.Center, Sides.Center, 0);
		mGoldVaultDestroyedText.AddSimpleConstraintY(bottomShift, mGoldVaultDestroyedIcon, Sides.Bottom, Sides.Top, 20);
		mObjectivesFrame.AddChild(mGoldVaultDestroyedText);

		// Note that reusing same variable
		curX += cObjectivesIconSize.x;
		// After the seventh icon, curX is 7 × 128 = 896, the full width of the row, and it becomes
		// the frame's width so the row is centred. The frame's height is 128 + 60 − 20 = 168.
		mObjectivesFrame.AddSimpleConstraintX(curX, Sides.Center, Sides.Center, 0);
		mObjectivesFrame.AddSimpleConstraintY(cObjectivesIconSize.y + bottomShift - 20, Sides.Top, Sides.Top, -130);
		AddChild(mObjectivesFrame);

		// minor description about how the battle was won
		if (null == mDescriptionText) {
			// we must add this default text as the victory or defeat text because the actual text in game will be an empty string
			mDescriptionText = new FLabel(FHUD.DefaultFontStyle, "Game Over", 24, true);
		}

		// 30 narrower than the 800-wide background constant, so 770 wide, and anchored just below
		// the title node.
		mDescriptionText.AddSimpleConstraintX(cBackgroundSize.x-30, null, Sides.Center, Sides.Center, 0); 
		mDescriptionText.AddSimpleConstraintY(100, mTitleNode, Sides.Bottom, Sides.Top, -20); 
		mDialog.AddChild(mDescriptionText);

		// Rewards
		if (null == mRewardsBG1) {
			mRewardsBG1 = new FSlicedSprite("RewardsBackground1", "BGTrans.png");
		}

		// Clears earlier constraints on this sprite, including those added by FillOutWinItems and
		// SetupItemRewards on each show, before anchoring it under the description again.
		mRewardsBG1.RemoveConstraints();
		mRewardsBG1.AddSimpleConstraintX(cItemBGSize.x, null, Sides.Center, Sides.Center);
		mRewardsBG1.AddSimpleConstraintY(cItemBGSize.y, mDescriptionText, Sides.Bottom, Sides.Top, -5);
		mDialog.AddChild(mRewardsBG1);

		if (null == mPvpRewards) {
			mPvpRewards = new FUIScrollList("CardList");
			// The scroll list is initialised only when it is created; later Layout calls just
			// constrain it and lay it out again.
			mPvpRewards.Initialize(cPvpRewardsContainerSize, FPvpRewardsSlot.cRewardsSlotSize);
		}

		mPvpRewards.AddSimpleConstraintX(FPvpRewardsSlot.cRewardsSlotSize.x, null, Sides.Center, Sides.Center);
		mPvpRewards.AddSimpleConstraintY(FPvpRewardsSlot.cRewardsSlotSize.y*cMaxNumPvpRewardsToDisplay, null, Sides.Middle, Sides.Middle);

		// Scrolling is disabled on both axes because the column always holds exactly the three
		// slots that SetupPvpRewardsAndLoot adds.
		mPvpRewards.CanScrollX = false;
		mPvpRewards.CanScrollY = false;

		mPvpRewards.LayoutVertical(cPvpRewardsContainerSize, FPvpRewardsSlot.cRewardsSlotSize);

		if (null == mPvpResultsHeader) {
			mPvpResultsHeader = new FLabel(FHUD.DefaultStrokeTitleFontStyle, FLoc.GetString("PvpLootHeader"), 24, true);
		}

		// Each header is sized to its own measured text. This one sits 30 in from the left edge,
		// and the loot header below mirrors it 30 in from the right.
		mPvpResultsHeader.AddSimpleConstraintX(mPvpResultsHeader.TextWidth, null, Sides.Left, Sides.Left, 30);
		mPvpResultsHeader.AddSimpleConstraintY(mPvpResultsHeader.TextHeight, null, Sides.Top, Sides.Bottom, 10);
		mPvpRewards.AddChild(mPvpResultsHeader);

		if (null == mPvpLootHeader) {
			mPvpLootHeader = new FLabel(FHUD.DefaultStrokeTitleFontStyle, FLoc.GetString("Rally"), 24, true);
		}

		mPvpLootHeader.AddSimpleConstraintX(mPvpLootHeader.TextWidth, null, Sides.Right, Sides.Right, -30);
		mPvpLootHeader.AddSimpleConstraintY(mPvpLootHeader.TextHeight, null, Sides.Top, Sides.Bottom, 10);
		mPvpRewards.AddChild(mPvpLootHeader);

		if (null == mItems) {

			mItems = new FUIScrollList("CardList");
			mItems.Initialize(cItemSize, FCardDisplay.cDisplaySize);
		}

		mItems.AddSimpleConstraintX(cItemSize.x, null, Sides.Center, Sides.Center);	
		mItems.AddSimpleConstraintY(cItemSize.y, null, Sides.Middle, Sides.Middle);

		// The item strip scrolls sideways only; SetupItemRewards shrinks the items so they fit its
		// 660 width.
		mItems.CanScrollX = true;
		mItems.CanScrollY = false;

		mItems.LayoutHorizontal(cItemSize, FCardDisplay.cDisplaySize);

		// zero item stuff
		if (null == mNoResourcesText) {
            // Not attached here. SetupItemRewards adds it to the rewards background and fills in
            // its text only when no items were added.
            mNoResourcesText = new FLabel(FHUD.DefaultTitleFontStyle, string.Empty, 34, true);
		}

		mNoResourcesText.AddSimpleConstraintX(500, null, Sides.Center, Sides.Center); 
		mNoResourcesText.AddSimpleConstraintY(50, null, Sides.Middle, Sides.Middle);

		// set up special message text possibilities
		if (null == mSpecialMessageText) {
			mSpecialMessageText = new FLabel(FHUD.DefaultTitleFontStyle, string.Empty, 34, true);
		}

		mSpecialMessageText.AddSimpleConstraintX(500, null, Sides.Center, Sides.Center); 
		mSpecialMessageText.AddSimpleConstraintY(50, null, Sides.Middle, Sides.Middle);

		// continue button
		if (null == mContinueButton) {
			mContinueButton = new FUIButton("GameOverContinue");

			mContinueButton.SetBackground(FHUD.DefaultButtonBGImage, false);
			mContinueButton.SetText(FLoc.GetString("GameOverContinue"), FHUD.DefaultButtonFontStyle, FHUD.DefaultButtonPtSize, 14);
			// Removing the handler before adding it keeps exactly one HandleContinueButton
			// subscription on the button.
			mContinueButton.HandleRelease -= HandleContinueButton;
			mContinueButton.HandleRelease += HandleContinueButton;
		}

		mContinueButton.AddSimpleConstraintX(350, null, Sides.Center, Sides.Center);
		// 350 wide, with its bottom edge 50 up from the bottom of the dialog.
		mContinueButton.AddSimpleConstraintY(FHUD.DefaultButtonHeight, null, Sides.Bottom, Sides.Bottom, 50);

		mDialog.AddChild(mContinueButton);

		ResizeChildren();
	}

	#region Handlers

	/// <summary>
	/// Runs on every show. It starts the dialog transition, sets the title and description,
	/// rebuilds the rewards from the data supplied earlier, prepares the letterbox bars and
	/// schedules the reveal. FillOutWinItems must run before SetupPageAnim, because SetupPageAnim
	/// checks whether the rewards background is on stage and reads mBG1Action, and both are decided
	/// in FillOutWinItems.
	/// </summary>
	public override void HandleAddedToStage() {
		base.HandleAddedToStage();

		TransitionIn(mDialog);

		if (null != mDescriptionText) {
			// By default the description is hidden on FVP maps and shown everywhere else.
			mDescriptionText.Visible = (FApp.World.MapType != FWorld.MapSubtype.FVP) ? true : false;

			// Localized default text. The branches below replace it when the level supplies
			// non-empty victory or defeat text for this map type.
			mDescriptionText.Text = (InWinState) ? FLoc.GetString("GameOver.Description.Victory") : FLoc.GetString("GameOver.Description.Defeat");
			if (null != FApp.World) {
				// Level looked up by the world's name. The victory and defeat branches below skip
				// the level text when this lookup returns null.
				FCampaignLevel level = FApp.CampaignManager.GetLevel(FApp.World.Name);

				// show description on first win or after leaderboard tutorial is completed
				if (FApp.World.MapType == FWorld.MapSubtype.Challenge || FApp.World.MapType == FWorld.MapSubtype.Story) {
					var levelInfoList = FApp.PlayerData.LevelInfo;

					FLevelInfo levelInfo;
					
					// For challenge and story levels that have a saved record, the description
					// stays visible only while the win count is 0 or 1; for example, Wins = 2
					// hides it. Levels without a record keep the visibility chosen above.
					if (levelInfoList.TryGetValue(level.AlternateKey, out levelInfo)) {
						mDescriptionText.Visible = (levelInfo.Wins <= 1) ? true : false;

					}
				}

				if (InWinState) {
					// The title is set only here; Layout's placeholder is never shown once the
					// page is on stage.
					mTitleText.Text = FLoc.GetString("GameOver.Victory");

					if (null != level && !string.IsNullOrEmpty(level.VictoryText(FApp.World.MapType))) {
						mDescriptionText.Text = level.VictoryText(FApp.World.MapType);
					}

				} else {
					mTitleText.Text = FLoc.GetString("GameOver.Defeat");

					if (null != level && !string.IsNullOrEmpty(level.DefeatText(FApp.World.MapType))) {
						mDescriptionText.Text = level.DefeatText(FApp.World.MapType);
					}
				}
			}
		}

		// Picks the FVP or non-FVP layout and fills its rewards; this has to happen before
		// SetupPageAnim reads mBG1Action.
		FillOutWinItems();

		// SetupPageAnim's title sequence later brings the letterbox bars in, and
		// HandleRemovedFromStage takes them out again.
		PrepareLetterboxBars(200);

		SetupPageAnim();
	}

	/// <summary>
	/// Undoes what was set up for this show. The FVP opponent and rally cards are dropped, while
	/// the loot from SetEarnedRewards is kept. It also stops pop-in effects, destroys the effect
	/// nodes, fades ambient sound, deactivates the world object, turns camera clearing back on and
	/// takes the letterbox bars out.
	/// </summary>
	public override void HandleRemovedFromStage() {
		base.HandleRemovedFromStage();

		mCandidateOpponent = null;
		mRallyingCards = null;

		if (null != mItems) {
			// Only FWinItemSlot entries have pop-in effects; any other item type fails the as-cast
			// and is skipped.
			for (int i = 0; i < mItems.GetNumItems(); i++) {
				FWinItemSlot cardSlot = mItems.GetItem(i) as FWinItemSlot;
				if (null != cardSlot) {
					cardSlot.DisablePopInFX();
				}
			}
		}

		// Each field is set to null after cleanup because ItemsFX, PvpRewardsFX and TitleFX create
		// a new node only when their field is null.
		FNode.Cleanup(mItemsFX);
		mItemsFX = null;

		FNode.Cleanup(mPvpRewardsFX);
		mPvpRewardsFX = null;

		FNode.Cleanup(mPvpLootFX);
		mPvpLootFX = null;

		FNode.Cleanup(mTitleFX);
		mTitleFX = null;

		FApp.SoundManager.FadeOutAmbientBed(0.2f);

		// Both the world and its game object are null-checked before the world object is
		// deactivated.
		if (null != FApp.World && null != FApp.World.gameObject) { // Deactivate World
			FApp.World.gameObject.SetActive(false);
		}
		Futile.EnableCameraClearing(true);

		AnimateLetterboxBars(false);
	}

	/// <summary>
	/// Plays the button sound, then leaves for the meta map through the same path used by every
	/// continue.
	/// </summary>
	protected void HandleContinueButton(FUIButton button, FTouch touch) {
		FApp.SoundManager.PlaySoundSet("UIButton");

		ContinueToMetaMap();
	}
	#endregion

	#region Helper UI functions
	/// <summary>
	/// Stops the rain and firework effects, pushes the loading page with tips turned off, places
	/// the meta map beneath it and focuses the map on a level. A valid FVP boat level in the player
	/// data takes priority over the current world's level. With neither, the loading page is pushed
	/// but no focus call is made.
	/// </summary>
	protected void ContinueToMetaMap() {
		FApp.HUD.StopRain();
		FApp.HUD.StopVictoryFirework();

		FPageLoading loadPage = FApp.HUD.PageLoading;

		loadPage.ShowTip = false;
		FApp.HUD.PushPage(loadPage);
		// The loading page is pushed first so that the meta map can be inserted under it.
		FApp.HUD.PushPageUnder(FApp.HUD.PageMetaMap, loadPage);

		FPageMetaMap mapPage = FApp.HUD.PageMetaMap;

		if (FUtil.Valid(FApp.PlayerData.BoatFVPLevel)) {
			mapPage.FocusOnLevel(FApp.CampaignManager.GetLevel(FApp.PlayerData.BoatFVPLevel), teleport:false, autoRally:false, time:0.45f, popOnComplete:true, reportAnalytics:false);
		} else if (null != FApp.World) {
			FCampaignLevel level = FApp.GetCurrentWorldLevel();

			// The tutorial analytics event is sent only after a won attempt on a story or
			// story-town hybrid level that has a saved level record.
			if (FApp.PlayerData.WonLastAttempt && null != level) {
				if (level.IsStoryLevel || level.IsStoryTownHybrid) {
					var levelInfoList = FApp.PlayerData.LevelInfo;

					FLevelInfo levelInfo;

					if (levelInfoList.TryGetValue(level.AlternateKey, out levelInfo)) {
						// True when the record shows 0 or 1 wins.
						bool isFirstRun = (levelInfo.Wins <= 1) ? true : false;

						TutorialStepCompleteEvent tutorialEvent = new TutorialStepCompleteEvent();
						// The event name defaults to the level key. If the territory's story event
						// index is within the level's story event sets and that set names a valid
						// tutorial, that name is used instead. For example, index 2 with three
						// sets uses set 2's name, while index 3 with three sets falls back to the
						// key.
						string tutorialName = level.AlternateKey;
						
						FMapTerritory territory = FApp.HUD.PageMetaMap.GetTerritory(level);

						if (null != territory && territory.mStoryEventToShow >= 0) {

							if (null != level.StoryEventSets && level.StoryEventSets.Count > territory.mStoryEventToShow) {
								string useName = level.StoryEventSets[territory.mStoryEventToShow].TutorialName;
								if (FUtil.Valid(useName)) {
									tutorialName = useName;
								}
							}
						}

						tutorialEvent.SetData(tutorialName, "congrats_continue_pressed", 0, true, isFirstRun);
						tutorialEvent.Send();
					}
				}
			}

			// Focuses on the current world's level whether or not the analytics event was sent.
			mapPage.FocusOnLevel(FApp.CampaignManager.GetLevel(FApp.World.Name), teleport:false, autoRally:false, time:0.45f, popOnComplete:true, reportAnalytics:false); // No pvp win flow.
		}
	}
	
	/// <summary>
	/// Clears the previous rewards and detaches every reward node, then rebuilds for the current
	/// map type. FVP maps get the objectives row, with each icon tinted by outcome, and the rewards
	/// column anchored below it. Other maps get the item strip under the description, and
	/// mBG1Action is set to AnimateWinItems. mBG1Action is reset to null first, so on FVP maps it
	/// stays null.
	/// </summary>
	protected void FillOutWinItems() {
		// make sure we reset everything
		if (null != mPvpRewards) {
			mPvpRewards.RemoveItems(true);
		}

		if (null != mItems) {
	        mItems.RemoveItems(true);
		}

		// Detaches everything so that each branch below reattaches only the nodes it uses. FVP
		// adds mPvpRewards under the background, and other maps add mItems.
		mRewardsBG1.RemoveFromContainer();
		mPvpRewards.RemoveFromContainer();
		mItems.RemoveFromContainer();
		mNoResourcesText.RemoveFromContainer();
		mSpecialMessageText.RemoveFromContainer();                                  
		mBG1Action = null;

		// we only do PVP stuff in FVP, otherwise we treat it as normal game over
		if (FApp.World.MapType == FWorld.MapSubtype.FVP) {
			// make sure we add this to stage
			if (!mObjectivesFrame.OnStage) {
				AddChild(mObjectivesFrame);
			}

			// Compute whether the resource buildings were destroyed
			bool anyWaresBuilding = false, anyGoldBuilding = false, anyManaBuilding = false;
			// Check if any war effort resource buildings were destroyed
			if (null != FApp.World.PvpObjectives.DestroyedResourceBuildings && null != FApp.World.CampaignLevel.FVPResourceBuildingTypes) {
				// Each entry in FVPResourceBuildingTypes names one building, and
				// DestroyedResourceBuildings holds indexes into that list. A Mana entry anywhere
				// switches the last objective to its mana version even if nothing was destroyed. A
				// destroyed Gold or Mana building completes that objective, and a destroyed
				// Inventory building completes the warehouse objective. For example, types [Gold,
				// Inventory] with destroyed {1} leaves gold incomplete and completes the
				// warehouse.
				for (int i = 0; i < FApp.World.CampaignLevel.FVPResourceBuildingTypes.Count; i++) {
					string buildingName = FApp.World.CampaignLevel.FVPResourceBuildingTypes[i];
					if (buildingName == "Mana") {
						anyManaBuilding = true;
					}
					if (FApp.World.PvpObjectives.DestroyedResourceBuildings.Contains(i)) {
						if (buildingName == "Gold" || buildingName == "Mana") {
							anyGoldBuilding = true;
						}
						else if (buildingName == "Inventory") {
							anyWaresBuilding = true;
						}
					}
				}
			}

			// Turns on the nodes that Layout left hidden; each icon is then tinted by its
			// objective's result.
			mObjectivesFrame.Visible = true;

			mKeepDestroyedIcon.Visible = true;
			mKeepDestroyedIcon.Color = (FApp.World.PvpObjectives.KeepDestroyed) ? cSuccessColor : cFailureColor;
			mKeepDestroyedText.Visible = true;

			mDefensesDestroyedIcon.Visible = true;
			mDefensesDestroyedIcon.Color = (FApp.World.PvpObjectives.DefensesDestroyed) ? cSuccessColor : cFailureColor;
			mDefensesDestroyedText.Visible = true;

			mTotalDestructionIcon.Visible = true;
			mTotalDestructionIcon.Color = (FApp.World.PvpObjectives.TotalDestruction) ? cSuccessColor : cFailureColor;
			mTotalDestructionText.Visible = true;

			mAllHeroesSurviveIcon.Visible = true;
			mAllHeroesSurviveIcon.Color = (FApp.World.PvpObjectives.AllHeroesSurvive) ? cSuccessColor : cFailureColor;
			mAllHeroesSurviveText.Visible = true;

			mSpeedyVictoryIcon.Visible = true;
			mSpeedyVictoryIcon.Color = (FApp.World.PvpObjectives.SpeedyVictory) ? cSuccessColor : cFailureColor;
			mSpeedyVictoryText.Visible = true;

			mWarehouseDestroyedIcon.Visible = true;
			mWarehouseDestroyedIcon.Color = (anyWaresBuilding) ? cSuccessColor : cFailureColor;
			mWarehouseDestroyedText.Visible = true;

			if (anyManaBuilding) {
				mGoldVaultDestroyedIcon.SetSprite("PvpManaDestroyedIncomplete.png");
				mGoldVaultDestroyedText.Text = FLoc.GetString("Defense.ManaWell.VisibleName");
			} else {
				mGoldVaultDestroyedIcon.SetSprite("PvpGoldDestroyedIncomplete.png");
				mGoldVaultDestroyedText.Text = FLoc.GetString("Defense.GoldMine.VisibleName");
			}
			mGoldVaultDestroyedIcon.Visible = true;
			mGoldVaultDestroyedIcon.Color = (anyGoldBuilding) ? cSuccessColor : cFailureColor;
			mGoldVaultDestroyedText.Visible = true;

			mPvpResultsHeader.Visible = true;
			mPvpLootHeader.Visible = true;

			// Puts the background back on the dialog with the rewards column inside it, anchored
			// 40 below the objectives frame instead of below the description.
			mDialog.AddChild(mRewardsBG1);
			mRewardsBG1.AddChild(mPvpRewards);

			mRewardsBG1.AddSimpleConstraintX(cPvpRewardsContainerSize.x, null, Sides.Center, Sides.Center);
			mRewardsBG1.AddSimpleConstraintY(cPvpRewardsContainerSize.y, mObjectivesFrame, Sides.Bottom, Sides.Top, -40);
			SetupPvpRewardsAndLoot(mRewardsBG1);
		} else {// make sure we remove this from stage, in case we're not PvP
			if (null != mObjectivesFrame) {
				mObjectivesFrame.RemoveFromContainer();
			}

			// These headers sit inside mPvpRewards, which is not attached on this path, but they
			// are hidden anyway.
			mPvpResultsHeader.Visible = false;
			mPvpLootHeader.Visible = false;

			mDialog.AddChild(mRewardsBG1);
			mRewardsBG1.AddChild(mItems);

			mRewardsBG1.AddSimpleConstraintX(cItemBGSize.x, null, Sides.Center, Sides.Center);
			mRewardsBG1.AddSimpleConstraintY(cItemBGSize.y, mDescriptionText, Sides.Bottom, Sides.Top, -10);
			SetupItemRewards(mRewardsBG1);

			// SetupPageAnim calls this action once the rewards background has faded in, which
			// starts the item pop-ins.
			mBG1Action = AnimateWinItems;
		}
	}

	/// <summary>
	/// Fills mItems in a fixed order: new cards with more than one level, then recipes, then
	/// resources, then consumable cards that are not new. New cards are also queued on the hero
	/// upgrade celebration page when that page exists. Cards that fit neither card rule are not
	/// listed. Afterwards the slots are shrunk to fit and the background is resized, or the
	/// no-resources message is shown when the list is empty.
	/// </summary>
	protected void SetupItemRewards(FSlicedSprite bg) { 
		// Card Upgrade must come first
		foreach (KeyValuePair<FCard, int> idxEntry in mMatchLoot.cards) {
			if (idxEntry.Key.IsNew() && idxEntry.Key.NumLevels > 1) {
				FWinItemSlot cardSlot = new FWinItemSlot();
				cardSlot.Init(idxEntry.Key, mItems);

				if (null != FApp.HUD.PageCelebrateHeroUpgrade) {
					FApp.HUD.PageCelebrateHeroUpgrade.AddCard(idxEntry.Key);
				}
                mItems.AddItem(cardSlot);
            }
		}

		// Recipes must be second
		foreach (KeyValuePair<string, int> idxEntry in mMatchLoot.recipes) {
			FWinItemSlot recipeSlot = new FWinItemSlot();
			// Recipe slots pass the recipe key as the fourth Init argument and the count last;
			// resource slots below pass the resource key as the third argument instead.
			recipeSlot.Init(null, null, null, idxEntry.Key, idxEntry.Value);

			mItems.AddItem(recipeSlot);
		}

		// Resources
		foreach (KeyValuePair<string, int> idxEntry in mMatchLoot.resources) { 
			FWinItemSlot resSlot = new FWinItemSlot();
			resSlot.Init(null, null, idxEntry.Key, null, idxEntry.Value);

			mItems.AddItem(resSlot);
		}

		// Remilads
		foreach (KeyValuePair<FCard, int> idxEntry in mMatchLoot.cards) {
			if (idxEntry.Key.Consumable && !idxEntry.Key.IsNew()) { // present for completeness since keeping newly acquired cards are handled separately from recipes, and recipes should never contain consumable cards
				FWinItemSlot cardSlot = new FWinItemSlot();
				cardSlot.Init(idxEntry.Key, mItems);

				mItems.AddItem(cardSlot);
			}   
		}

		// Slots shrink only when the strip would overflow. With slot width w and n items, the
		// factor is 660 / (w × n) when w × n > 660, and 1 otherwise. For example, w = 150 and n =
		// 6 gives 900 > 660, a factor of about 0.733, and slots 110 wide.
		float scaleFactor = 1.0f;
		int numItems = mItems.GetNumItems();
		if ((cSlotSize.x * numItems) > cItemSize.x) {
			scaleFactor = cItemSize.x/(cSlotSize.x*numItems);
		}

		if (numItems != 0) {
			// The background is the scaled strip width plus 40; with the figures above, 6 × 110 +
			// 40 = 700.
			float newWidth = numItems*cSlotSize.x*scaleFactor + 40;
			bg.AddSimpleConstraintX(newWidth, null, Sides.Center, Sides.Center);
			bg.ResizeChildren();
		} else {
			// With nothing to show, the strip is detached and the background becomes a fixed
			// 500-wide panel holding the no-resources message.
			mItems.RemoveFromContainer();

			bg.AddChild(mNoResourcesText);
			mNoResourcesText.Text = FLoc.GetString("GameOver.NoResources");
			bg.AddSimpleConstraintX(500, null, Sides.Center, Sides.Center);
			bg.ResizeChildren();
		}

		Vector2 itemSize = new Vector2(cSlotSize.x * scaleFactor, cSlotSize.y * scaleFactor);

		// Lays every item out in a single row at the scaled slot size, then scrolls back to the
		// start of the strip.
		mItems.LayoutRows(cItemSize,itemSize,1);
		mItems.SetScrollPosition(new Vector2(mItems.MinScrollX,mItems.MinScrollY));
	}

	/// <summary>
	/// Finds the Resource, Recipe and Medals entries in mRewardInfo, where a later duplicate
	/// replaces an earlier one, and stops without adding slots if any of the three is missing.
	/// Rally card ids are resolved to cards, and unknown ids are dropped. GetRallyBonuses then
	/// estimates totals for medals and resources and may pick a bonus recipe. The three slots are
	/// added in the order resource, medals, recipe, each paired with one rally card.
	/// </summary>
	protected void SetupPvpRewardsAndLoot(FSlicedSprite rewardsBG) {
		FPvpRewardInfo resourceInfo = null;
		FPvpRewardInfo medalInfo = null;
		FPvpRewardInfo recipeInfo = null;

		// find reward info
		for (int i = 0; i < mRewardInfo.Count; ++i) {
			if (mRewardInfo[i].RewardDescription == "Resource") {
				resourceInfo = mRewardInfo[i];
			} else if (mRewardInfo[i].RewardDescription == "Recipe") {
				recipeInfo = mRewardInfo[i];
			} else if (mRewardInfo[i].RewardDescription == "Medals") {
				medalInfo = mRewardInfo[i];
			}
		}

		// mRewardInfo has to be non-null; an empty list or an incomplete set of entries leaves the
		// column empty.
		if (null == resourceInfo || null == medalInfo || null == recipeInfo) {
			return;
		}

		List<FCard> rallyCards = new List<FCard>();

		// find rallying cards
		for (int i = 0; null != mRallyingCards && i < mRallyingCards.Count; ++i) 
		{
			FCard card = FApp.CardManager.GetCard(mRallyingCards[i]);		
			if (null != card) {
				rallyCards.Add(card);
			}
		}

		int estimatedMedals;
		int estimatedResources;
		// Without an opponent, the seed stays 0 and no recipe can be stolen.
		int seed = 0;
		string stealRecipe = null;
		if (null != mCandidateOpponent) {
			seed = FRandom.GuidToSeed(mCandidateOpponent.CandidateId);
			if (null != mCandidateOpponent.HumanOpponent) {
				// only include recipe if won
				if (recipeInfo.ResourceAmount > 0) {
					// The stolen recipe comes only from a human opponent, and only when the recipe
					// reward amount is positive.
					stealRecipe = mCandidateOpponent.HumanOpponent.StealRecipe;
				}
			}	
		}

		// adjust resources to rally cards
		FRecipe bonusRecipe;
		Valleza.Shared.Data.Player.Card.GetRallyBonuses(rallyCards.Count, seed, medalInfo.ResourceAmount, stealRecipe, resourceInfo.ResourceAmount, out estimatedMedals, out bonusRecipe, out estimatedResources);

		// Padding to three also keeps rallyCards[0] through rallyCards[2] valid when there are no
		// rally cards. When there are more than three, only the first three are shown.
		while (rallyCards.Count < 3)
		{
			// add placeholder null image because all rewards in display are centered
			rallyCards.Add(null);
		}

		FPvpRewardsSlot slot = new FPvpRewardsSlot();
		// The third argument is the bonus above the base amount. For example, a base of 500
		// resources with an estimate of 650 shows a bonus of 150.
		slot.Init(resourceInfo.ResourceName, resourceInfo.ResourceAmount, estimatedResources-resourceInfo.ResourceAmount, rallyCards[0]);

		mPvpRewards.AddItem(slot);

		slot = new FPvpRewardsSlot();
		slot.Init(medalInfo.ResourceName, medalInfo.ResourceAmount,estimatedMedals-medalInfo.ResourceAmount, rallyCards[1]);

		mPvpRewards.AddItem(slot);

		slot = new FPvpRewardsSlot();
		// The recipe slot shows the bonus recipe's name as its extra, or null when GetRallyBonuses
		// returned no recipe.
		slot.Init(recipeInfo.ResourceName, recipeInfo.ResourceAmount, (null==bonusRecipe)?null:bonusRecipe.Name , rallyCards[2]);

		mPvpRewards.AddItem(slot);

		// Stacks the three slots in the fixed column, scrolls to the start and forces a resize so
		// the new slots are positioned at once.
		mPvpRewards.LayoutColumns(cPvpRewardsContainerSize, FPvpRewardsSlot.cRewardsSlotSize);

		mPvpRewards.SetScrollPosition(new Vector2(mPvpRewards.MinScrollX,mPvpRewards.MinScrollY));
		mPvpRewards.HandleResize(); // force resize
	}

	/// <summary>
	/// Runs as mBG1Action after the rewards background fades in. It recomputes the same factor as
	/// SetupItemRewards so each item grows to its laid-out size. Each item is hidden at scale 0.1,
	/// waits its turn, then tweens alpha, scale and y together and plays its pop-in. The delay is
	/// 0.1 + 0.3 × i, so items start at 0.1, 0.4, 0.7 and so on. ItemsFX runs after 0.1 + 0.3 × n,
	/// which is 1.0 for three items.
	/// </summary>
	protected void AnimateWinItems() {
		float scaleFactor = 1.0f;
		int numItems = mItems.GetNumItems();
		if ((cSlotSize.x * numItems) > cItemSize.x) {
			scaleFactor = cItemSize.x/(cSlotSize.x*numItems);
		}

		float actionTime = 0.2f;
		float items_delay = 0.1f;

		for (int i = 0; i < numItems; i++)
		{
			FUIScrollListItem item = mItems.GetItem(i);

			// endY is recorded before the item is moved; each loop pass declares its own item and
			// endY, so every lambda keeps its own values.
			float endY = item.y;
			item.Alpha = 0;
			item.Scale = 0.1f;
			// This 80 offset lasts only until the sequence's first step, which moves the item to
			// endY + 40 before it tweens back to endY.
			item.y = endY + 80;

			// 1. Spawn - make item popin
			FNodeActionSpawn action_item = new FNodeActionSpawn(
					new FNodeActionTweenPropertyToFloat(actionTime, "Alpha", 1.0f, GoEaseType.BackIn),
					new FNodeActionTweenPropertyToFloat(actionTime, "Scale", scaleFactor, GoEaseType.BackIn),
					new FNodeActionTweenPropertyToFloat(actionTime, "y", endY, GoEaseType.BackIn),
					new FNodeActionCallMethod(() => { ItemPopIn(item); }, false)
				);

			// 2. Sequence - wait for delay, setting y position to affect animation
			FNodeActionSequence action = new FNodeActionSequence(
					new FNodeActionCallMethod(() => { item.y = endY+40; }, true),
					new FNodeActionDelay(items_delay),
					action_item
				);
			// Each later item waits one full tween time (0.2) plus a 0.1 gap longer than the one
			// before.
			items_delay += actionTime + 0.1f;

			item.AddAction(action);
		}

		FNodeActionSequence itemsFXSequence = new FNodeActionSequence(
				new FNodeActionDelay(items_delay),
				new FNodeActionCallMethod(ItemsFX, true)
			);

		mItems.AddAction(itemsFXSequence);
	}

	protected void AnimatePvpRewards() {
	}

	/// <summary>
	/// Plays the slide-in sound for every item, and triggers the slot's own pop-in effect, given
	/// the win state, only for FWinItemSlot items.
	/// </summary>
	protected void ItemPopIn(FUIScrollListItem item) {
		FApp.SoundManager.PlaySoundSet("UI_VO_Slide_In");
		FWinItemSlot cardSlot = item as FWinItemSlot;
		if (null != cardSlot) { // if successul recipe don't play highlight animations, card level and resources too
			cardSlot.EnablePopInFX(InWinState);
		}
	}

	/// <summary>
	/// On the first call of a show, creates the victory or defeat highlight. On a victory it also
	/// starts the hero upgrade celebration when SetupItemRewards queued any cards for it. The node
	/// is set to sortZ 1000, added to mItems, and then MoveToBottom is called on it.
	/// </summary>
	protected void ItemsFX() {
        if (null == mItemsFX && InWinState) {
            mItemsFX = new FGameObjectNode("Prefabs/FX/FXEndGameGainsHighlight");
            // spawn Hero celebration if we need it
            if (null!=FApp.HUD.PageCelebrateHeroUpgrade && FApp.HUD.PageCelebrateHeroUpgrade.HasCards()) {
                FApp.HUD.PageCelebrateHeroUpgrade.StartCelebration();
            }
        } else if (null == mItemsFX && !InWinState) {
            mItemsFX = new FGameObjectNode("Prefabs/FX/FXEndGameGainsHighlightDefeat");
        }

		mItemsFX.sortZ = 1000;
		mItems.AddChild(mItemsFX);

		mItemsFX.MoveToBottom();
	}

	/// <summary>
	/// Same pattern as ItemsFX, using the PVP prefabs and mPvpRewards as the parent.
	/// </summary>
	protected void PvpRewardsFX() {
		if (null == mPvpRewardsFX && InWinState) {
			mPvpRewardsFX = new FGameObjectNode("Prefabs/FX/FXEndGameGainsHighlightPVP");
		} else if (null == mPvpRewardsFX && !InWinState) {
			mPvpRewardsFX = new FGameObjectNode("Prefabs/FX/FXEndGameGainsHighlightDefeatPVP");
		}

		mPvpRewardsFX.sortZ = 1000;
		mPvpRewards.AddChild(mPvpRewardsFX);

		mPvpRewardsFX.MoveToBottom();
	}
	#endregion

	#region Overriden FPage functions
	/// <summary>
	/// Returns false while a story popup is on and has a current story, leaving that press
	/// unhandled here. Otherwise it acts like continue without the loading page, the boat level
	/// check or the analytics: it pushes the meta map directly, focuses on the current world's
	/// level and returns true.
	/// </summary>
	public override bool HandleAndroidBackButton() {
		if (FApp.HUD.PageStoryPopup.On) {
			FStoryEvent evt = FApp.HUD.PageStoryPopup.GetCurrentStory();
			if (null != evt) {
				return false;
			}
		}
		FApp.HUD.StopRain();
		FApp.HUD.StopVictoryFirework();
		
		FPageMetaMap mapPage = FApp.HUD.PageMetaMap;
		FApp.HUD.PushPage(mapPage);
		
		if (null != FApp.World) { // No pvp win flow.
			mapPage.FocusOnLevel(FApp.CampaignManager.GetLevel(FApp.World.Name), teleport:false, autoRally:false, time:0.45f, popOnComplete:true, reportAnalytics:false);
		}

		return true;
	}
	#endregion

	#region helpers for setting display data
	/// <summary>
	/// Stores the caller's collections by reference without copying them; they are read when the
	/// page is next shown.
	/// </summary>
	public void SetEarnedRewards(FMatchLootCollection matchLoot, List<FPvpRewardInfo> rewardInfo, List<FPvpLootInfo> lootInfo) {
		mMatchLoot = matchLoot;
		mLootInfo = lootInfo;
		mRewardInfo = rewardInfo;
	}

	/// <summary>
	/// The rally card list is copied, so later changes to the caller's list do not affect the
	/// display; a null list stays null.
	/// </summary>
	public void SetFVPData(FCandidateOpponent opponent, List<string> rallyCards) {
		mCandidateOpponent = opponent;

		if (null != rallyCards) {
			mRallyingCards = new List<string>(rallyCards);
		} else {
			mRallyingCards = null;
		}
	
	}
	#endregion

	#region Animation Helpers
	/// <summary>
	/// Puts every animated node in its starting state, then schedules tweens from the moment of the
	/// call. The title grows to scale 1.5 and y − 100 over 0.3 while its effect spawns, holds for
	/// 1.5, brings in the letterbox bars, then settles back by 2.1. The continue button,
	/// description and rewards background begin at 0.3 + 1.5 + 0.3 = 2.1. Objectives scale in over
	/// 0.5 each, starting at 2.1, 2.4 and so on up to 3.9.
	/// </summary>
	protected void SetupPageAnim() {
		// The button starts 100 lower and at scale 0.1, then tweens back to its laid-out y and
		// full scale in 0.1.
		float ContinueButt = mContinueButton.Position.y; 
		mContinueButton.y = ContinueButt-100; 
		mContinueButton.Scale = 0.1f;

		mDescriptionText.Alpha = 0;
		mRewardsBG1.Alpha = 0;

		mKeepDestroyedIcon.Scale = 0;
		mKeepDestroyedText.Scale = 0;
		mDefensesDestroyedIcon.Scale = 0;
		mDefensesDestroyedText.Scale = 0;
		mTotalDestructionIcon.Scale = 0;
		mTotalDestructionText.Scale = 0;
		mAllHeroesSurviveIcon.Scale = 0;
		mAllHeroesSurviveText.Scale = 0;
		mSpeedyVictoryIcon.Scale = 0;
		mSpeedyVictoryText.Scale = 0;
		mWarehouseDestroyedIcon.Scale = 0;
		mWarehouseDestroyedText.Scale = 0;
		mGoldVaultDestroyedIcon.Scale = 0;
		mGoldVaultDestroyedText.Scale = 0;

		for (int i = 0; i < mItems.GetNumItems(); ++i) {
			mItems.GetItem(i).Alpha = 0;
		}

		// Title setup
		mTitleNode.Scale = 0.1f;
		
		float titleY = mTitleNode.y;

		float animationbreak = 0.3f;

		FNodeActionSpawn titleAnimPopIn = new FNodeActionSpawn( 
			new FNodeActionTweenPropertyToFloat(animationbreak, "Scale", 1.5f, GoEaseType.Linear),
			new FNodeActionTweenPropertyToFloat(animationbreak, "y", titleY-100, GoEaseType.Linear),
			new FNodeActionCallMethod(TitleFX, false)
		);

		FNodeActionSpawn titleAnimCoast = new FNodeActionSpawn( 
			new FNodeActionTweenPropertyToFloat(animationbreak, "Scale", 1.0f, GoEaseType.Linear),
			new FNodeActionTweenPropertyToFloat(animationbreak, "y", titleY, GoEaseType.Linear)
		);

		float titleDelay = 1.5f;
		FNodeActionSequence titleAnim = new FNodeActionSequence(
				titleAnimPopIn,
				new FNodeActionDelay(titleDelay),
				new FNodeActionCallMethod(() => { AnimateLetterboxBars(true); }, false),
				titleAnimCoast
			);
		// The letterbox bars are triggered between the two title phases, after the pop-in and the
		// 1.5 hold.
		mTitleNode.AddAction(titleAnim);

		// Set up objectives setup
		mKeepDestroyedIcon.AddAction(new FNodeActionSequence(new FNodeActionDelay(animationbreak*2+titleDelay),new FNodeActionTweenPropertyToFloat(0.5f, "Scale", 1.0f, GoEaseType.Linear)));
		mKeepDestroyedText.AddAction(new FNodeActionSequence(new FNodeActionDelay(animationbreak*2+titleDelay),new FNodeActionTweenPropertyToFloat(0.5f, "Scale", 1.0f, GoEaseType.Linear)));

		mDefensesDestroyedIcon.AddAction(new FNodeActionSequence(new FNodeActionDelay(animationbreak*3+titleDelay),new FNodeActionTweenPropertyToFloat(0.5f, "Scale", 1.0f, GoEaseType.Linear)));
		mDefensesDestroyedText.AddAction(new FNodeActionSequence(new FNodeActionDelay(animationbreak*3+titleDelay),new FNodeActionTweenPropertyToFloat(0.5f, "Scale", 1.0f, GoEaseType.Linear)));

		mTotalDestructionIcon.AddAction(new FNodeActionSequence(new FNodeActionDelay(animationbreak*4+titleDelay),new FNodeActionTweenPropertyToFloat(0.5f, "Scale", 1.0f, GoEaseType.Linear)));
		mTotalDestructionText.AddAction(new FNodeActionSequence(new FNodeActionDelay(animationbreak*4+titleDelay),new FNodeActionTweenPropertyToFloat(0.5f, "Scale", 1.0f, GoEaseType.Linear)));

		mAllHeroesSurviveIcon.AddAction(new FNodeActionSequence(new FNodeActionDelay(animationbreak*5+titleDelay),new FNodeActionTweenPropertyToFloat(0.5f, "Scale", 1.0f, GoEaseType.Linear)));
		mAllHeroesSurviveText.AddAction(new FNodeActionSequence(new FNodeActionDelay(animationbreak*5+titleDelay),new FNodeActionTweenPropertyToFloat(0.5f, "Scale", 1.0f, GoEaseType.Linear)));

		mSpeedyVictoryIcon.AddAction(new FNodeActionSequence(new FNodeActionDelay(animationbreak*6+titleDelay),new FNodeActionTweenPropertyToFloat(0.5f, "Scale", 1.0f, GoEaseType.Linear)));
		mSpeedyVictoryText.AddAction(new FNodeActionSequence(new FNodeActionDelay(animationbreak*6+titleDelay),new FNodeActionTweenPropertyToFloat(0.5f, "Scale", 1.0f, GoEaseType.Linear)));

		mWarehouseDestroyedIcon.AddAction(new FNodeActionSequence(new FNodeActionDelay(animationbreak*7+titleDelay),new FNodeActionTweenPropertyToFloat(0.5f, "Scale", 1.0f, GoEaseType.Linear)));
		mWarehouseDestroyedText.AddAction(new FNodeActionSequence(new FNodeActionDelay(animationbreak*7+titleDelay),new FNodeActionTweenPropertyToFloat(0.5f, "Scale", 1.0f, GoEaseType.Linear)));

		mGoldVaultDestroyedIcon.AddAction(new FNodeActionSequence(new FNodeActionDelay(animationbreak*8+titleDelay),new FNodeActionTweenPropertyToFloat(0.5f, "Scale", 1.0f, GoEaseType.Linear)));
		mGoldVaultDestroyedText.AddAction(new FNodeActionSequence(new FNodeActionDelay(animationbreak*8+titleDelay),new FNodeActionTweenPropertyToFloat(0.5f, "Scale", 1.0f, GoEaseType.Linear)));

		// Continue button setup
		FNodeActionSpawn ContinueButtAppear = new FNodeActionSpawn(
				new FNodeActionTweenPropertyToFloat(0.1f, "y", ContinueButt, GoEaseType.Linear),
				new FNodeActionTweenPropertyToFloat(0.1f, "Scale", 1.0f, GoEaseType.QuartInOut)
		);

		FNodeActionSequence ContinueButtAnim = new FNodeActionSequence( new FNodeActionDelay(animationbreak+titleDelay+animationbreak), ContinueButtAppear);
		mContinueButton.AddAction(ContinueButtAnim);

		// Desription setup

		FNodeActionSequence descript = new FNodeActionSequence(
				new FNodeActionDelay(animationbreak+titleDelay+animationbreak),
				new FNodeActionTweenPropertyToFloat(animationbreak, "Alpha", 1.0f, GoEaseType.Linear)
			);

		mDescriptionText.AddAction(descript);

		// Items setup
		if (mRewardsBG1.OnStage) {
			// Runs only when FillOutWinItems attached the background. The fade ends by calling
			// mBG1Action, which is AnimateWinItems on non-FVP maps and null on FVP maps.
			FNodeActionSequence items_bg_anims = new FNodeActionSequence(
					new FNodeActionDelay(animationbreak+titleDelay+animationbreak),
					new FNodeActionTweenPropertyToFloat(animationbreak, "Alpha", 1.0f, GoEaseType.Linear),
					new FNodeActionCallMethod(mBG1Action, false)
				);
			mRewardsBG1.AddAction(items_bg_anims);
		}
	}

	/// <summary>
	/// Creates the victory or defeat title effect once per show, places it at the title text's
	/// position inside the title node, sets sortZ 1000 and then calls MoveToBottom on it.
	/// </summary>
	protected void TitleFX() {
			if (null == mTitleFX) { 
				if (InWinState) {
					mTitleFX = new FGameObjectNode("Prefabs/FX/FXEndGameVictory");
				} else {
					mTitleFX = new FGameObjectNode("Prefabs/FX/FXEndGameDefeat");
				}
			}
			
			mTitleFX.sortZ = 1000;
			mTitleFX.Position = new Vector2(mTitleText.Position.x, mTitleText.Position.y);
			mTitleNode.AddChild(mTitleFX);
			
			mTitleFX.MoveToBottom();
		}

	//Animates in the page again, used by PageGameOver if there's a deferred display.
	public void ResetAnim() {
		AnimateLetterboxBars(false);
		// The delay is the letterbox animation time plus one second, so the reveal restarts a
		// second after the bars' closing animation would end; the title sequence then brings the
		// bars back.
		FNodeActionSequence waitToAnimate = new FNodeActionSequence(new FNodeActionDelay(FUIPage.cLetterboxAnimTime + 1.0f), new FNodeActionCallMethod(SetupPageAnim, false));
		this.AddAction(waitToAnimate);
	}
	#endregion
}
