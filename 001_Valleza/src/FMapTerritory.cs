/*
 * Builds the info popup for one map territory, choosing among four layouts from the level's state:
 * locked, battleground, owned non-story (handed to EnableUpgradePopup), or playable/occupied. Each
 * layout lazily creates labels, sprites and buttons held in fields, reuses them on later calls,
 * measures their text against a clip width, and then attaches them to the popup box or background
 * through size and side constraints. Other info popups on the meta map are dismissed first. Except
 * after the early returns, every path ends by adding a close button, resizing the container and
 * pushing the popup inside it. The close button's release handler tears the popup down again.
 */
using System.Collections.Generic;
using System.Linq;
using Valleza.Server;
using Valleza.Server.Data;
using UnityEngine;

public partial class FMapTerritory : FUIButton, IAnimTagResponder
{
	/// <summary>
	/// Shows the popup for this territory. The branch is chosen in order: not unlocked,
	/// battleground, owned and not a story level, then everything else. Only the last branch reads
	/// Occupied and Owned to choose its text, rewards and buttons.
	/// </summary>
	public void EnablePopupOld()
	{
		// Dismisses the other info popups first. This territory is passed in, presumably so it is
		// treated as the one being opened.
		FApp.HUD.PageMetaMap.DisableInfoPopups(this, null);
		this.EnablePopupBG();
		// With no level name none of the level lookups below can run. The method leaves with only
		// the background enabled: no title and no close button.
		if (string.IsNullOrEmpty(mLevelName))
		{
			return;
		}

		// Locked branch: the title shows the level's visible name, and a single entry row holds an
		// icon and text explaining what unlocks the level.
		if (!FApp.PlayerData.IsLevelUnlocked(mLevelName))
		{
			this.mPopupBG.SetSprite("VectorBox06.png");
			string content = this.mCampaignLevel.VisibleName(FWorld.MapSubtype.None);
			// The title label is built only on the first call and kept in the field. Later calls
			// reuse it with its original text and only redo its layout below.
			if (this.mPopupTitle == null)
			{
				if (FHUD.isPhone())
				{
					this.mPopupTitle = new FLabel(FHUD.DefaultTitleFontStyle, content, FMapTerritory.cPopupTitlePtSize, true, FLabel.cMinPointSize);
				}
				else
				{
					this.mPopupTitle = new FLabel(FHUD.DefaultTitleFontStyle, content, 36f, true, FLabel.cMinPointSize);
				}
				this.mPopupTitle.Color = Color.white;
				this.mPopupTitle.Wrap = true;
				this.mPopupTitle.ShrinkToFitContainer(false, FLabel.cMinPointSize);
			}
			// The clip width is 90% of the popup width, divided by the label's own x scale so it
			// is in the label's unscaled units. For example, a 400 wide popup gives 360, and at
			// scale 0.5 that becomes 720. The epsilon check skips the division when the scale is
			// zero or near zero.
			float clipWidth = cPopupSize.x * 0.9f;
			if (this.mPopupTitle.LocalScale.x > FUtil.Epsilon)
			{
				clipWidth /= this.mPopupTitle.LocalScale.x;
			}
			this.mPopupTitle.TextParams.ClipWidth = clipWidth;
			// Text quads are rebuilt after the clip width is set, so that TextWidth and TextHeight
			// below reflect the wrapped text.
			this.mPopupTitle.CreateTextQuads();
			float textWidth = this.mPopupTitle.TextWidth;
			float textHeight = this.mPopupTitle.TextHeight;
			// The width is the text width plus 20 of padding, capped at 90% of the popup width. A
			// 150 wide text gets 170; a 500 wide text in a 400 popup is capped at 360. The label
			// is centred and sits 10 below the top.
			this.mPopupTitle.AddSimpleConstraintX(Mathf.Min(cPopupSize.x * 0.9f, textWidth + 20f), null, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
			this.mPopupTitle.AddSimpleConstraintY(textHeight, null, FNode.Sides.Top, FNode.Sides.Top, -10f, FNode.ScaleControls.All);
			this.mPopupNodeBox.AddChild(this.mPopupTitle);
			if (this.mPopupEntriesNode == null)
			{
				this.mPopupEntriesNode = new FNode();
			}
			this.mPopupEntriesNode.AddSimpleConstraintX(cPopupEntrySize.x, null, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
			// The entries node hangs below the title. Its height is the popup height minus the
			// title allowance.
			this.mPopupEntriesNode.AddSimpleConstraintY(cPopupSize.y - cPopupTitleHeight, this.mPopupTitle, FNode.Sides.Bottom, FNode.Sides.Top, 0f, FNode.ScaleControls.All);
			this.mPopupNodeBox.AddChild(this.mPopupEntriesNode);
			// A new translucent row sprite is created and added to mPopupEntries on every call,
			// unlike the cached fields.
			FSlicedSprite fslicedSprite = new FSlicedSprite("BGTrans.png", -1f);
			fslicedSprite.AddSimpleConstraintX(cPopupEntrySize.x, null, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
			fslicedSprite.AddSimpleConstraintY(cPopupEntrySize.y, null, FNode.Sides.Center, FNode.Sides.Center, 0f, FNode.ScaleControls.All);
			this.mPopupEntries.Add(fslicedSprite);
			this.mPopupEntriesNode.AddChild(fslicedSprite);
			// lockedText is only filled in while the level icon is being created. When mLevelIcon
			// already exists it stays empty.
			string lockedText = string.Empty;
			if (this.mLevelIcon == null)
			{
				int castleLevel;
				// castleLevel is the castle level that unlocks this level. A value of int.MaxValue
				// or below zero is treated as meaning no castle level applies, so the level is
				// gated by other requirements.
				this.mCampaignLevel.UnlocksAt(1, out castleLevel);
				if (castleLevel >= int.MaxValue || castleLevel < 0)
				{
					// With no castle level, the icon is an arrow bubble with an exclamation mark
					// centred inside it, raised by 3, sized like an action bubble.
					this.mLevelIcon = new FSprite("MMCircleDialogArrow.png");
					fslicedSprite.AddChild(this.mLevelIcon);
					if (this.mExclaimMark == null)
					{
						this.mExclaimMark = new FSprite("MMExclaimMark.png");
					}
					this.mExclaimMark.AddSimpleConstraintX(16f, null, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
					this.mExclaimMark.AddSimpleConstraintY(36f, null, FNode.Sides.Center, FNode.Sides.Center, 3f, FNode.ScaleControls.All);
					this.mLevelIcon.AddChild(this.mExclaimMark);
					this.mLevelIcon.AddSimpleConstraintX(FActionBubble.cBubbleSize.x, null, FNode.Sides.Left, FNode.Sides.Left, 3f, FNode.ScaleControls.All);
					this.mLevelIcon.AddSimpleConstraintY(FActionBubble.cBubbleSize.y, null, FNode.Sides.Center, FNode.Sides.Center, 0f, FNode.ScaleControls.All);
					bool requiredLevelIsStory = false;
					// Scans the requirements for levels that must be owned first. For each one it
					// moves the highlight effect onto that level's territory on the map.
					for (int i = 0; i < this.mCampaignLevel.mRequirements.Count; i++)
					{
						if (this.mCampaignLevel.mRequirements[i] is FLootRequirementLevelOwned)
						{
							FMapTerritory territory = FApp.HUD.PageMetaMap.GetTerritory((this.mCampaignLevel.mRequirements[i] as FLootRequirementLevelOwned).LevelName);
							// Any earlier highlight instance is disposed before a new one is
							// spawned, so at most one is held in mObjectHighlightWrapper.
							if (this.mObjectHighlightWrapper != null)
							{
								this.mObjectHighlightWrapper.Dispose();
								this.mObjectHighlightWrapper = null;
							}
							this.mObjectHighlight = FImpactEffectManager.GetImpactEffect("ObjectHighlight");
							// The highlight is spawned only if the required territory is active
							// and the effect exists. Resetting mParticleDelayDecayTime restarts
							// its delay timer.
							if (territory.IsActive() && this.mObjectHighlight != null)
							{
								this.mObjectHighlightWrapper = this.mObjectHighlight.SpawnAtPosition(territory.GetPos(), this.mObjectHighlight.Spawn.Prefab.transform.rotation);
								this.mParticleDelayDecayTime = 0f;
							}
							// This is overwritten on each matching requirement, so only the last
							// level-owned requirement decides the message.
							requiredLevelIsStory = territory.IsStoryLevel();
						}
					}
					// If the blocking level is a story level, a fixed campaign message is shown.
					// Otherwise the level's own locked details for the human player are shown.
					if (requiredLevelIsStory)
					{
						lockedText = FLoc.GetString("MetaMap.LockedFromCampaign", false);
					}
					else
					{
						lockedText = this.mCampaignLevel.GetLockedDetails(FApp.PlayerData.HumanPlayer);
					}
				}
				else
				{
					// With a real castle level, the icon is that castle level's icon. It is a
					// square 80% of the row height, inset 3 from the left.
					this.mLevelIcon = new FSprite(FApp.HUD.GetCastleLevelIcon(castleLevel, true));
					lockedText = this.mCampaignLevel.GetLockedDetails(FApp.PlayerData.HumanPlayer);
					this.mLevelIcon.AddSimpleConstraintX(cPopupEntrySize.y * 0.8f, null, FNode.Sides.Left, FNode.Sides.Left, 3f, FNode.ScaleControls.All);
					this.mLevelIcon.AddSimpleConstraintY(cPopupEntrySize.y * 0.8f, null, FNode.Sides.Center, FNode.Sides.Center, 0f, FNode.ScaleControls.All);
				}
			}
			fslicedSprite.AddChild(this.mLevelIcon);
			// Like the title, this label is created once. The font size is 36 on phones and 24
			// otherwise.
			if (this.mPopupLockedText == null)
			{
				if (FHUD.isPhone())
				{
					this.mPopupLockedText = new FLabel(FHUD.DefaultFontStyle, lockedText, 36f, true, FLabel.cMinPointSize);
				}
				else
				{
					this.mPopupLockedText = new FLabel(FHUD.DefaultFontStyle, lockedText, 24f, true, FLabel.cMinPointSize);
				}
				this.mPopupLockedText.Color = Color.white;
				this.mPopupLockedText.Justify(FNode.Sides.Left, FNode.Sides.Center);
				this.mPopupLockedText.ClipAndWrap(true);
			}
			// The locked text may use the row width minus the 80%-of-height icon square. That
			// width is converted into label units the same way as the title's.
			clipWidth = cPopupEntrySize.x - cPopupEntrySize.y * 0.8f;
			if (this.mPopupLockedText.LocalScale.x > FUtil.Epsilon)
			{
				clipWidth /= this.mPopupLockedText.LocalScale.x;
			}
			this.mPopupLockedText.TextParams.ClipWidth = clipWidth;
			this.mPopupLockedText.CreateTextQuads();
			float lockedTextWidth = this.mPopupLockedText.TextWidth;
			float lockedTextHeight = this.mPopupLockedText.TextHeight;
			// The text is placed to the right of the icon with a 3 gap. Its width is its measured
			// width plus 20, capped at the available width.
			this.mPopupLockedText.AddSimpleConstraintX(Mathf.Min(cPopupEntrySize.x - cPopupEntrySize.y * 0.8f, lockedTextWidth + 20f), this.mLevelIcon, FNode.Sides.Right, FNode.Sides.Left, 3f, FNode.ScaleControls.All);
			this.mPopupLockedText.AddSimpleConstraintY(lockedTextHeight, null, FNode.Sides.Center, FNode.Sides.Center, 0f, FNode.ScaleControls.All);
			fslicedSprite.AddChild(this.mPopupLockedText);
		}
		else if (this.mCampaignLevel.IsBattlegroundLevel)
		{
			// Battleground branch: it needs the level info under the level's alternate key and the
			// buildable of its aggregate type. If either is missing, it returns with only the
			// background enabled.
			FLevelInfo levelInfo = FApp.PlayerData.GetLevelInfo(this.mCampaignLevel.AlternateKey, false);
			if (levelInfo == null)
			{
				return;
			}
			FBuildable fbuildable = null;
			if (!FApp.BuildManager.GetBuildable(levelInfo.AggregateBuildableType, out fbuildable))
			{
				return;
			}
			string title;
			string subtitle;
			// Only the title is used here; the subtitle output is discarded.
			this.GetBuildableTitle(out title, out subtitle);
			if (this.mPopupTitle == null)
			{
				this.mPopupTitle = new FLabel(FHUD.DefaultTitleFontStyle, title, 36f, true, FLabel.cMinPointSize);
				this.mPopupTitle.ClipAndWrap(true);
				this.mPopupTitle.ShrinkToFitContainer(false, FLabel.cMinPointSize);
			}
			float clipWidth = cPopupSize.x * 0.9f;
			if (this.mPopupTitle.LocalScale.x > FUtil.Epsilon)
			{
				clipWidth /= this.mPopupTitle.LocalScale.x;
			}
			this.mPopupTitle.TextParams.ClipWidth = clipWidth;
			this.mPopupTitle.CreateTextQuads();
			float textWidth = this.mPopupTitle.TextWidth;
			float textHeight = this.mPopupTitle.TextHeight;
			// titleWidth is kept because the background width below is derived from it.
			float titleWidth = Mathf.Min(cPopupSize.x * 0.9f, textWidth + 20f);
			this.mPopupTitle.AddSimpleConstraintX(titleWidth, null, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
			this.mPopupTitle.AddSimpleConstraintY(textHeight, null, FNode.Sides.Top, FNode.Sides.Top, -10f, FNode.ScaleControls.All);
			this.mPopupNodeBox.AddChild(this.mPopupTitle);
			FSprite fsprite = new FSprite("BattlegroundIcon", fbuildable.GetIcon());
			fsprite.AddSimpleConstraintX(96f, null, FNode.Sides.Left, FNode.Sides.Left, 0f, FNode.ScaleControls.All);
			// A 96 square icon is pinned to the background's left edge. Its top is tied to the
			// background's vertical centre, offset by -24, and it is allowed to draw outside its
			// extents.
			fsprite.AddSimpleConstraintY(96f, null, FNode.Sides.Top, FNode.Sides.Center, -24f, FNode.ScaleControls.All);
			fsprite.ClipToExtents = false;
			this.mPopupBG.AddChild(fsprite);
			// A score of zero or less from the level info falls back to the buildable's default
			// battleground score.
			int battlegroundScore = levelInfo.GetBattlegroundScore(this.LevelName, FApp.PlayerData.CardsUnlocked);
			if (battlegroundScore <= 0)
			{
				battlegroundScore = fbuildable.DefaultBattlegroundScore;
			}
			// The score label sits in the bottom 48 of the icon, justified to the bottom middle.
			FLabel flabel = new FLabel("BattlegroundRating", FHUD.DefaultStrokeTitleFontStyle, battlegroundScore.ToString(), 24f, true, FLabel.cMinPointSize);
			flabel.Justify(FNode.Sides.Middle, FNode.Sides.Bottom);
			flabel.AddSimpleConstraintX(96f, null, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
			flabel.AddSimpleConstraintY(48f, null, FNode.Sides.Bottom, FNode.Sides.Bottom, 0f, FNode.ScaleControls.All);
			fsprite.AddChild(flabel);
			if (this.mPopupDescription == null)
			{
				// The description label is created once with the edit text. It is measured and
				// clipped like the title.
				this.mPopupDescription = new FLabel(FHUD.DefaultFontStyle, FLoc.GetString("Battleground.PopupDescriptionEdit", false), 24f, true, FLabel.cMinPointSize);
				this.mPopupDescription.Color = Color.white;
				this.mPopupDescription.ClipAndWrap(true);
				this.mPopupDescription.ShrinkToFitContainer(false, FLabel.cMinPointSize);
			}
			clipWidth = cPopupSize.x * 0.9f;
			if (this.mPopupDescription.LocalScale.x > FUtil.Epsilon)
			{
				clipWidth /= this.mPopupDescription.LocalScale.x;
			}
			this.mPopupDescription.TextParams.ClipWidth = clipWidth;
			this.mPopupDescription.CreateTextQuads();
			float textWidth2 = this.mPopupDescription.TextWidth;
			float descriptionHeight = this.mPopupDescription.TextHeight;
			float descriptionWidth = Mathf.Min(cPopupSize.x * 0.9f, textWidth2 + 20f);
			this.mPopupDescription.AddSimpleConstraintX(descriptionWidth, null, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
			// The description hangs below the title with a gap of 20.
			this.mPopupDescription.AddSimpleConstraintY(descriptionHeight, this.mPopupTitle, FNode.Sides.Bottom, FNode.Sides.Top, -20f, FNode.ScaleControls.All);
			this.mPopupNodeBox.AddChild(this.mPopupDescription);
			if (this.mPopupButton == null)
			{
				this.mPopupButton = new FUIButton("LevelPopupActionEdit");
				this.mPopupButton.SetBackground(FHUD.DefaultButtonBGImage, true);
				// Removing the handler before adding it keeps HandleEditButton subscribed at most
				// once.
				this.mPopupButton.HandleRelease -= this.HandleEditButton;
				this.mPopupButton.HandleRelease += this.HandleEditButton;
				this.mPopupButton.SetText(FLoc.GetString("BattlegroundDestroyed.Rebuild", false), FHUD.DefaultTitleFontStyle, 24f, 6f);
			}
			this.mPopupButton.AddSimpleConstraintX(cPopupButtonSize.x, null, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
			this.mPopupButton.AddSimpleConstraintY(cPopupButtonSize.y + 10f, null, FNode.Sides.Bottom, FNode.Sides.Center, cButtonYOffset, FNode.ScaleControls.All);
			this.mPopupBG.AddChild(this.mPopupButton);
			// The background width is the wider of title and description, times 1.15, plus 81. For
			// example, 300 and 250 give 300 × 1.15 + 81 = 426.
			this.mPopupBG.AddSimpleConstraintX(Mathf.Max(titleWidth, descriptionWidth) * 1.15f + 81f, null, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
			// The height stacks the title, description and button heights, plus two 20 gaps.
			this.mPopupBG.AddSimpleConstraintY(textHeight + descriptionHeight + cPopupButtonSize.y + 20f + 20f, null, FNode.Sides.Center, FNode.Sides.Center, 0f, FNode.ScaleControls.All);
		}
		else if (!this.mCampaignLevel.IsStoryLevel && this.mCampaignLevel.Owned)
		{
			// Owned levels that are not story levels get the upgrade popup instead. Owned levels
			// reaching the last branch are therefore always story levels.
			this.EnableUpgradePopup();
		}
		else
		{
			// Last branch: the popup is the title plus the intro-text description. Its height and
			// text are then replaced depending on occupation and ownership.
			string title = this.mCampaignLevel.VisibleName(FWorld.MapSubtype.None);
			if (this.mPopupTitle == null)
			{
				if (FHUD.isPhone())
				{
					this.mPopupTitle = new FLabel(FHUD.DefaultTitleFontStyle, title, FMapTerritory.cPopupTitlePtSize, true, FLabel.cMinPointSize);
				}
				else
				{
					this.mPopupTitle = new FLabel(FHUD.DefaultTitleFontStyle, title, 36f, true, FLabel.cMinPointSize);
				}
				this.mPopupTitle.Color = Color.white;
				this.mPopupTitle.Wrap = true;
				this.mPopupTitle.ShrinkToFitContainer(false, FLabel.cMinPointSize);
			}
			float clipWidth = cPopupSize.x * 0.9f;
			if (this.mPopupTitle.LocalScale.x > FUtil.Epsilon)
			{
				clipWidth /= this.mPopupTitle.LocalScale.x;
			}
			this.mPopupTitle.TextParams.ClipWidth = clipWidth;
			this.mPopupTitle.CreateTextQuads();
			float textWidth = this.mPopupTitle.TextWidth;
			float textHeight = this.mPopupTitle.TextHeight;
			this.mPopupTitle.AddSimpleConstraintX(Mathf.Min(cPopupSize.x * 0.9f, textWidth + 20f), null, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
			this.mPopupTitle.AddSimpleConstraintY(textHeight, null, FNode.Sides.Top, FNode.Sides.Top, -10f, FNode.ScaleControls.All);
			this.mPopupNodeBox.AddChild(this.mPopupTitle);
			if (this.mPopupDescription == null)
			{
				if (FHUD.isPhone())
				{
					this.mPopupDescription = new FLabel(FHUD.DefaultFontStyle, this.mCampaignLevel.IntroText(FWorld.MapSubtype.None), 36f, true, FLabel.cMinPointSize);
				}
				else
				{
					this.mPopupDescription = new FLabel(FHUD.DefaultFontStyle, this.mCampaignLevel.IntroText(FWorld.MapSubtype.None), 24f, true, FLabel.cMinPointSize);
				}
				this.mPopupDescription.Color = Color.white;
				this.mPopupDescription.ClipAndWrap(true);
				this.mPopupDescription.ShrinkToFitContainer(false, FLabel.cMinPointSize);
			}
			clipWidth = cPopupSize.x * 0.9f;
			if (this.mPopupDescription.LocalScale.x > FUtil.Epsilon)
			{
				clipWidth /= this.mPopupDescription.LocalScale.x;
			}
			this.mPopupDescription.TextParams.ClipWidth = clipWidth;
			this.mPopupDescription.CreateTextQuads();
			float textWidth2 = this.mPopupDescription.TextWidth;
			float descriptionHeight = this.mPopupDescription.TextHeight;
			this.mPopupDescription.AddSimpleConstraintX(Mathf.Min(cPopupSize.x * 0.9f, textWidth2 + 20f), null, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
			this.mPopupDescription.AddSimpleConstraintY(descriptionHeight, this.mPopupTitle, FNode.Sides.Bottom, FNode.Sides.Top, -10f, FNode.ScaleControls.All);
			this.mPopupNodeBox.AddChild(this.mPopupDescription);
			// The base height is description plus title plus 20. Only the y component is used for
			// the background and collider.
			Vector2 popupSize = new Vector2(cPopupSize.x, descriptionHeight + textHeight + 20f);
			this.mPopupBG.AddSimpleConstraintY(popupSize.y, null, FNode.Sides.Center, FNode.Sides.Center, 0f, FNode.ScaleControls.All);
			this.SetPopupColliderY(popupSize.y);
			bool showReplay = false;
			// Occupied: the description becomes the occupier message, with that occupier's win
			// loot listed under it.
			if (this.mCampaignLevel.Occupied)
			{
				string occupierName = FUtil.GetUsernameDisplay(FServer.Player.GetLevelOccupierName(this.mCampaignLevel.AlternateKey));
				// If the server has no usable occupier name, the fake occupier stored in the level
				// info is used. That lookup uses mLevelName, not the alternate key.
				if (!FUtil.Valid(occupierName))
				{
					FLevelInfo levelInfo2 = FApp.PlayerData.GetLevelInfo(this.mLevelName, false);
					if (levelInfo2 != null && FUtil.Valid(levelInfo2.FakeOccupier))
					{
						occupierName = levelInfo2.FakeOccupier;
					}
				}
				this.mPopupDescription.Text = FLoc.Format("MetaMapOverlay.Occupied", new object[]
				{
					occupierName
				});
				FCandidateOpponent levelOccupier = FServer.Player.GetLevelOccupier(this.mCampaignLevel.AlternateKey);
				// A missing occupier gives an empty dictionary, so the count check below simply
				// adds no rewards.
				Dictionary<string, int> dictionary = (levelOccupier == null) ? new Dictionary<string, int>() : levelOccupier.WinLoot;
				Vector2 rewardsSize = Vector2.zero;
				if (dictionary.Count > 0)
				{
					rewardsSize = this.AddResourceRewardsToPopup(dictionary, this.mPopupDescription);
				}
				// Adds the rewards block's size, which stays zero when there was no loot, to the
				// height used for the background and collider.
				popupSize += rewardsSize;
				this.mPopupBG.AddSimpleConstraintY(popupSize.y, null, FNode.Sides.Center, FNode.Sides.Center, 0f, FNode.ScaleControls.All);
				this.SetPopupColliderY(popupSize.y);
			}
			else
			{
				// Owned and not occupied: the intro text is restored and the height is fixed at
				// 235. Owned levels here are always story levels, so showReplay is always set in
				// this case.
				if (this.mCampaignLevel.Owned)
				{
					this.mPopupDescription.Text = this.mCampaignLevel.IntroText(FWorld.MapSubtype.None);
					if (this.mCampaignLevel.IsStoryLevel)
					{
						showReplay = true;
					}
					this.mPopupBG.AddSimpleConstraintY(235f, null, FNode.Sides.Center, FNode.Sides.Center, 0f, FNode.ScaleControls.All);
					this.SetPopupColliderY(235f);
				}
				else
				{
					// Not owned and not occupied: a preview of the loot for winning is worked out.
					// Story levels use the Story map subtype and all others use Town. The result
					// is shown as rewards below the description.
					FMatchLootCollection fmatchLootCollection = new FMatchLootCollection();
					FWorld.MapSubtype mapSubtype = FWorld.MapSubtype.Town;
					if (this.mCampaignLevel.IsStoryLevel)
					{
						mapSubtype = FWorld.MapSubtype.Story;
					}
					Dictionary<string, int> loot = FGameResultResolver.DetermineResult(new FLootContext(FApp.PlayerData.HumanPlayer), this.mCampaignLevel, mapSubtype, true, false, 0, 0, false, false, 0, 0, null, fmatchLootCollection);
					popupSize += this.AddResourceRewardsToPopup(loot, this.mPopupDescription);
					this.mPopupBG.AddSimpleConstraintY(popupSize.y, null, FNode.Sides.Center, FNode.Sides.Center, 0f, FNode.ScaleControls.All);
					this.SetPopupColliderY(popupSize.y);
				}
			}
			// Occupied levels get two buttons side by side: Fight, inset 45 from the right, and
			// Forfeit, inset 45 from the left and centred on Fight's row. The background is
			// widened to 1.45 times the popup width.
			if (this.mCampaignLevel.Occupied)
			{
				if (this.mPopupButton == null)
				{
					this.mPopupButton = new FUIButton("LevelPopupAction");
					this.mPopupButton.SetBackground(FHUD.DefaultButtonBGImage, true);
					this.mPopupButton.HandleRelease -= this.HandlePlayButton;
					this.mPopupButton.HandleRelease += this.HandlePlayButton;
					this.mPopupButton.SetText(FLoc.GetString("Fight", false), FHUD.DefaultTitleFontStyle, 24f, 6f);
				}
				// The Fight button's bottom is tied to the background's centre and offset by
				// cButtonYOffset.
				this.mPopupButton.AddSimpleConstraintX(cPopupButtonSize.x, null, FNode.Sides.Right, FNode.Sides.Right, -45f, FNode.ScaleControls.All);
				this.mPopupButton.AddSimpleConstraintY(cPopupButtonSize.y + 10f, null, FNode.Sides.Bottom, FNode.Sides.Center, cButtonYOffset, FNode.ScaleControls.All);
				this.mPopupBG.AddChild(this.mPopupButton);
				if (this.mRansomButton == null)
				{
					this.mRansomButton = new FUIButton("Ransom");
					this.mRansomButton.SetBackground(FHUD.DefaultButtonBGImage, true);
					this.mRansomButton.SetText(FLoc.GetString("Forfeit", false), FHUD.DefaultButtonFontStyle, FHUD.DefaultButtonPtSize, 10f);
					this.mRansomButton.HandleRelease -= this.HandleRansomRelease;
					this.mRansomButton.HandleRelease += this.HandleRansomRelease;
				}
				this.mRansomButton.AddSimpleConstraintX(cPopupButtonSize.x, null, FNode.Sides.Left, FNode.Sides.Left, 45f, FNode.ScaleControls.All);
				this.mRansomButton.AddSimpleConstraintY(cPopupButtonSize.y + 10f, this.mPopupButton, FNode.Sides.Center, FNode.Sides.Center, 0f, FNode.ScaleControls.All);
				this.mPopupBG.AddChild(this.mRansomButton);
				this.mPopupBG.AddSimpleConstraintX(cPopupSize.x * 1.45f, null, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
			}
			else
			{
				// Unoccupied levels get one centred play button, created with the Play text on
				// first use.
				if (this.mPopupButton == null)
				{
					this.mPopupButton = new FUIButton("LevelPopupAction");
					this.mPopupButton.SetBackground(FHUD.DefaultButtonBGImage, true);
					this.mPopupButton.HandleRelease -= this.HandlePlayButton;
					this.mPopupButton.HandleRelease += this.HandlePlayButton;
					this.mPopupButton.SetText(FLoc.GetString("PlayButton", false), FHUD.DefaultTitleFontStyle, 24f, 6f);
				}
				this.mPopupButton.AddSimpleConstraintX(cPopupButtonSize.x, null, FNode.Sides.Middle, FNode.Sides.Middle, 0f, FNode.ScaleControls.All);
				this.mPopupButton.AddSimpleConstraintY(cPopupButtonSize.y + 10f, null, FNode.Sides.Bottom, FNode.Sides.Center, cButtonYOffset, FNode.ScaleControls.All);
				// The text is set again on every call because the button may be reused from an
				// earlier popup. Replay is shown only for owned story levels.
				if (showReplay)
				{
					this.mPopupButton.SetText(FLoc.GetString("ReplayButton", false));
				}
				else
				{
					this.mPopupButton.SetText(FLoc.GetString("PlayButton", false));
				}
				// The background grows by the button height plus 10, while the collider height
				// stays at the content height without the button.
				this.mPopupBG.AddSimpleConstraintY(popupSize.y + (cPopupButtonSize.y + 10f), null, FNode.Sides.Center, FNode.Sides.Center, 0f, FNode.ScaleControls.All);
				this.SetPopupColliderY(popupSize.y);
				this.mPopupBG.AddChild(this.mPopupButton);
			}
		}
		// The close button is created once. Its release handler is subscribed at most once, the
		// same way as the other buttons.
		if (this.mCloseButton == null)
		{
			this.mCloseButton = new FUIButton("CloseButton");
			this.mCloseButton.SetBackground("Crossmark.png", false);
			this.mCloseButton.HandleRelease -= this.HandleCloseButton;
			this.mCloseButton.HandleRelease += this.HandleCloseButton;
		}
		// A 56 square cross in the top-right corner, inset 10 from both edges.
		this.mCloseButton.AddSimpleConstraintX(56f, null, FNode.Sides.Right, FNode.Sides.Right, -10f, FNode.ScaleControls.All);
		this.mCloseButton.AddSimpleConstraintY(56f, null, FNode.Sides.Top, FNode.Sides.Top, -10f, FNode.ScaleControls.All);
		this.mPopupBG.AddChild(this.mCloseButton);
		// Resizes the children first so the constraints added above are applied. The popup is then
		// pushed inside the container using its laid-out size.
		base.Container.ResizeChildren();
		this.PushPopupInsideContainer(this.mPopupBG);
	}

	/// <summary>
	/// Release handler for the close button. It tears the popup down through DisablePopupOld.
	/// </summary>
	protected void HandleCloseButton(FUIButton button, FTouch touch)
	{
		this.DisablePopupOld();
	}
}
