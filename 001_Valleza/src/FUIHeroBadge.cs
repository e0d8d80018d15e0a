/*
 * Draws one hero slot as a UI node: a framed portrait with a hitpoint bar, a radial respawn timer,
 * an age badge and a column of up to six small squad-entry icons. Initialize must run first,
 * because it creates and attaches the children, lays them out and sets an empty slot. SetHero then
 * binds a living squad or a pending respawn to the slot, writes the badge id back onto it and
 * refreshes every part. While the badge is on stage, each update frame calls Sync, which shows or
 * hides the bar, timer, entries and highlight to match the hero's current state. Presses on the
 * background collider select the hero, report an age restriction or bounce the badge, and a quick
 * second press centers the camera.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

public class FUIHeroBadge : FNode, IHeroSquadEntryResponder
{
    public static Vector2 cEdgeMargin = new Vector2(0.0f, 48.0f);
    public static Vector2 cEdgeSpacing = new Vector2(0.0f, 8.0f);
    /// <summary>
    /// Overall badge size; Layout applies it to the badge, its background collider and background,
    /// centering the badge horizontally and bottom-aligning it with mOffset added.
    /// </summary>
    public static Vector2 cSize = new Vector2(110, 92);

    /// <summary>
    /// The 84x84 hero node is shifted 4 units on X from the badge center and top-aligned, and it
    /// holds the portrait background, icon, age badge and hitpoint bar.
    /// </summary>
    public static Vector2 cHeroNodeSize = new Vector2(84.0f, 84.0f);
    public static Vector2 cHeroNodeOffset = new Vector2(4.0f, 0.0f);

    public static Vector2 cHeroBackgroundSize = new Vector2(84.0f, 84.0f);
    public static Vector2 cHeroBackgroundOffset = new Vector2(0.0f, 0.0f);

    /// <summary>
    /// The 72x72 icon sits inside the 84x84 portrait background, leaving 6 units on each side; the
    /// radial timer uses the same 72x72 size so it covers the icon exactly.
    /// </summary>
    public static Vector2 cHeroIconSize = new Vector2(72.0f, 72.0f);
    public static Vector2 cAgeIconSize = new Vector2(36.0f, 36.0f);
    public static Vector2 cHeroIconOffset = new Vector2(0.0f, 0.0f);

    public static Vector2 cHeroHitpointBarSize = new Vector2(72.0f, 8.0f);
    /// <summary>
    /// A 68x4 fill inside the 72x8 black frame leaves a 2 unit border on every side.
    /// </summary>
    public static Vector2 cHeroHitpointBarForegroundSize = new Vector2(68.0f, 4.0f);
    public static Vector2 cHeroHitpointBarOffset = new Vector2(0.0f, 0.0f);

    public static Vector2 cSquadEntrySize = new Vector2(16.0f, 16.0f);
    /// <summary>
    /// Starting offset of the first squad entry; Layout adds one entry height (16) to Y for each
    /// later entry, so six entries sit at Y offsets 2, 18, 34, 50, 66 and 82.
    /// </summary>
    public static Vector2 cSquadEntryOffset = new Vector2(1.0f, 2.0f);
    
    /// <summary>
    /// Stays -1 until Initialize; it is written to a bound hero's BadgeID or a respawn's
    /// SpawnOrder, and SyncTimer and SyncActive use it to look up this slot's respawn.
    /// </summary>
    protected int mID = -1;

    /// <summary>
    /// Read only inside Layout, so a new offset takes effect only when Layout runs again.
    /// </summary>
    protected Vector2 mOffset = Vector2.zero;
    public Vector2 Offset
    {
        get { return mOffset; }
        set { mOffset = value; }
    }

    /// <summary>
    /// Set by Initialize; Layout returns false and does nothing while it is false.
    /// </summary>
    protected bool mInitialized = false;

    // Background.
    protected FUICollider mBackgroundCollider = null;
    protected FSlicedSprite mBackground = null;

    // Contents.
    protected FNode mHeroNode = null;
    protected FSlicedSprite mHeroBackground = null;
    protected FSprite mHeroIcon = null;
    protected FUIButton mAgeIndicator = null;
    protected FUIProgressBar mHeroHitpointBar = null;
    /// <summary>
    /// Taken from the bound hero or from a respawn; a SetHero call with neither keeps the previous
    /// value.
    /// </summary>
    protected FItemType mHeroType = null;
    public FItemType HeroType
    {
        get { return mHeroType; }
    }
    protected FSquad mHero = null;
    public FSquad Hero
    {
        get { return mHero; }
    }
    /// <summary>
    /// Drives the "Selected" suffix of the portrait background sprite and whether a press reselects
    /// the hero.
    /// </summary>
    protected bool mSelected = false;

    // Squad entry contents.
    protected List<FUIHeroSelectionPanelSquadEntry> mSquadEntries = new List<FUIHeroSelectionPanelSquadEntry>();
    protected int mLastSquadEntryCount = 0;

    // Transition.
    protected bool mTransitioningIn = false;
    public bool TransitioningIn
    {
        get { return mTransitioningIn; }
    }
    protected bool mTransitioningOut = false;
    public bool TransitioningOut
    {
        get { return mTransitioningOut; }
    }

    // Timer.
    protected FRadialWipeSprite mHeroTimer = null;

    // Attention highlight.
    protected FGameObjectNode mAttentionHighlight = null;
    /// <summary>
    /// Seconds left before SyncAttentionHighlight removes the highlight effect.
    /// </summary>
    protected float mAttentionHighlightTimer = 0.0f;

    /// <summary>
    /// Time.time of the last press; starting at -1 makes the first press measure against a point
    /// one second before time zero.
    /// </summary>
    protected float mTapTime = -1.0f;

    // Respawn state.
    public bool IsRespawn
    {
        get;
        protected set;
    }
    
    public int ID
    {
        get { return mID; }
    }

    public FUIHeroBadge() : base("UIHeroBadge")
    {
    }

    /// <summary>
    /// Each child is created only when its field is null and is then added to its parent, so the
    /// order here sets which parts draw over which.
    /// </summary>
    public void Initialize(int id)
    {
        mInitialized = true;

        mID = id;

        // Background collider.
        if (mBackgroundCollider == null)
        {
            mBackgroundCollider = new FUICollider("HeroBadgeBackgroundCollider" + id, false);
            // Removing each handler before adding it keeps exactly one subscription even if the
            // handler was already attached.
            mBackgroundCollider.SignalPress -= HandlePress;
            mBackgroundCollider.SignalPress += HandlePress;
            mBackgroundCollider.SignalRelease -= HandleRelease;
            mBackgroundCollider.SignalRelease += HandleRelease;
            mBackgroundCollider.SignalCancel -= HandleCancel;
            mBackgroundCollider.SignalCancel += HandleCancel;
            mBackgroundCollider.ReleaseActivationDistance = 40.0f;
        }

        AddChild(mBackgroundCollider);

        // Background.
        if (mBackground == null)
        {
            mBackground = new FSlicedSprite("BGTrans.png");
        }

        AddChild(mBackground);

        // Hero node.
        if (mHeroNode == null)
        {
            mHeroNode = new FNode("HeroNode");
        }
        
        AddChild(mHeroNode);

        // Hero background.
        if (mHeroBackground == null)
        {
            mHeroBackground = new FSlicedSprite("PortraitBgWater.png");
        }

        mHeroNode.AddChild(mHeroBackground);

        // Hero icon.
        if (mHeroIcon == null)
        {
            mHeroIcon = new FSprite("HeroNodeIcon", "SwordsmanWaterHeroPortrait.png");
        }

        mHeroNode.AddChild(mHeroIcon);

        // Age indicator.
        if (mAgeIndicator == null)
        {
            mAgeIndicator = new FUIButton("AgeIndicator");
            mAgeIndicator.SetBackground("Age01.png", false);
            mAgeIndicator.HandleRelease -= HandleAgeIndicator;
            mAgeIndicator.HandleRelease += HandleAgeIndicator;
        }

        mHeroNode.AddChild(mAgeIndicator);

        // Hitpoint bar.
        if (mHeroHitpointBar == null)
        {
	        // Hitpoint bar: a black frame with a white midground and foreground tinted through
	        // color points (yellow midground at 1.0, red foreground at 0.3, green at 1.0),
	        // starting full.
	        mHeroHitpointBar = new FUIProgressBar(string.Empty);
	        mHeroHitpointBar.Name = "HeroNodeHitpointBar";
            mHeroHitpointBar.SetData("BlackSquare.png", cHeroHitpointBarSize, "WhiteSquare.png", cHeroHitpointBarForegroundSize, "WhiteSquare.png", cHeroHitpointBarForegroundSize);
            mHeroHitpointBar.AddMidgroundPoint(1.0f, Color.yellow);
            
        	mHeroHitpointBar.AddForegroundPoint(0.3f, Color.red);
        	mHeroHitpointBar.AddForegroundPoint(1.0f, Color.green);
        	mHeroHitpointBar.SetPercentage(1.0f, true);
        }
        
        mHeroNode.AddChild(mHeroHitpointBar);

        // Hero timer.
        if (mHeroTimer == null)
        {
            // Black radial wipe drawn at 0.8 alpha over the icon; SyncTimer sets its percentage.
            mHeroTimer = new FRadialWipeSprite("BlackSquare.png", false, 0.0f, 1.0f);
            mHeroTimer.Alpha = 0.8f;
            mHeroTimer.Name = "HeroNodeTimer";
        }

        // The timer is a child of the icon rather than the hero node, so it follows the icon's
        // placement.
        mHeroIcon.AddChild(mHeroTimer);

        // Squad entries.
        for (int squadEntryIndex = 0; squadEntryIndex < 6; squadEntryIndex++)
        {
            // Six entries are always built; SyncSquadEntries decides how many of them stay on
            // stage.
            FUIHeroSelectionPanelSquadEntry squadEntry = new FUIHeroSelectionPanelSquadEntry(this, cSquadEntrySize);
            mSquadEntries.Add(squadEntry);
            squadEntry.Name = "HeroBadgeSquadEntry" + squadEntryIndex;
            squadEntry.Initialize();
            AddChild(squadEntry);
        }

        // Layout.
        Layout();

        // Set initial states.
        SetHero(null, null, false);
        SetHeroBackground();

        HandleResize();
    }

    /// <summary>
    /// Adds size and anchor constraints for the badge and every child that exists, returning true
    /// once they are applied.
    /// </summary>
    public bool Layout()
    {
        if (!mInitialized)
        {
            return(false);
        }

        AddSimpleConstraintX(cSize.x, null , FNode.Sides.CENTER, FNode.Sides.CENTER, mOffset.x);
        AddSimpleConstraintY(cSize.y, null , FNode.Sides.BOTTOM, FNode.Sides.BOTTOM, mOffset.y);

        if (mBackgroundCollider != null)
        {
            mBackgroundCollider.AddSimpleConstraint(cSize);
        }

        // Background.
        if (mBackground != null)
        {
           mBackground.AddSimpleConstraint(cSize);
        }

        // Hero node.
        if (mHeroNode != null)
        {
            mHeroNode.AddSimpleConstraintX(cHeroNodeSize.x, null , FNode.Sides.CENTER, FNode.Sides.CENTER, cHeroNodeOffset.x);
            mHeroNode.AddSimpleConstraintY(cHeroNodeSize.y, null , FNode.Sides.TOP, FNode.Sides.TOP, cHeroNodeOffset.y);
        }

        // Hero background.
        if (mHeroBackground != null)
        {
            mHeroBackground.AddSimpleConstraint(cHeroBackgroundSize);
        }

        // Hero icon.
        if (mHeroIcon != null)
        {
            mHeroIcon.AddSimpleConstraint(cHeroIconSize, cHeroIconOffset);
        }

        // Age indicator
        if(mAgeIndicator != null)
        {
            mAgeIndicator.AddSimpleConstraintX(cAgeIconSize.x, null, FNode.Sides.RIGHT, FNode.Sides.RIGHT, 0.0f);
            mAgeIndicator.AddSimpleConstraintY(cAgeIconSize.y, null, FNode.Sides.BOTTOM, FNode.Sides.BOTTOM, 0.0f);
        }

        // Hitpoint display.
        if (mHeroHitpointBar != null)
        {
            // The hitpoint bar is anchored to the icon's left and bottom edges, so it lies along
            // the bottom of the portrait.
            mHeroHitpointBar.AddSimpleConstraintX(cHeroHitpointBarSize.x, mHeroIcon, FNode.Sides.LEFT, FNode.Sides.LEFT, cHeroHitpointBarOffset.x);
            mHeroHitpointBar.AddSimpleConstraintY(cHeroHitpointBarSize.y, mHeroIcon, FNode.Sides.BOTTOM, FNode.Sides.BOTTOM, cHeroHitpointBarOffset.y);
        }
        
        // Hero timer.
        if (mHeroTimer != null)
        {
            mHeroTimer.AddSimpleConstraint(cHeroIconSize);
        }

        // Squad entries.
        Vector2 squadEntryCurrentOffset = cSquadEntryOffset;
        for (int squadEntryIndex = 0; squadEntryIndex < mSquadEntries.Count; squadEntryIndex++)
        {
            FUIHeroSelectionPanelSquadEntry squadEntry = mSquadEntries[squadEntryIndex];

            // Each entry is placed against the hero node's edges, with the running offset stacking
            // it above or below the previous one.
            squadEntry.AddSimpleConstraintX(cSquadEntrySize.x, mHeroNode, FNode.Sides.RIGHT, FNode.Sides.CENTER, squadEntryCurrentOffset.x);
            squadEntry.AddSimpleConstraintY(cSquadEntrySize.y, mHeroNode, FNode.Sides.BOTTOM, FNode.Sides.BOTTOM, squadEntryCurrentOffset.y);

            squadEntryCurrentOffset.y += cSquadEntrySize.y;
        }

        return(true);
    }

    /// <summary>
    /// Binds a living squad, a pending respawn, or nothing to this slot, then refreshes background,
    /// bar, timer and entries and resizes.
    /// </summary>
    public void SetHero(FSquad hero, FHeroRespawn respawn, bool selected)
    {
        // Passing the same non-null hero again returns at once, so a changed respawn or selected
        // flag in that call is ignored; passing null twice still goes through.
        if ((mHero != null) &&
            (mHero == hero))
        {
            return;
        }

        // IsRespawn reflects only whether this call received a respawn.
        IsRespawn = (respawn != null);

        // Nullify an old badge ID, if the old hero is getting removed.
        if ((mHero != null) &&
            (hero == null))
        {
            // Only removal (a null hero) clears the old hero's BadgeID; replacing one hero with
            // another leaves the old BadgeID set.
            mHero.BadgeID = -1;
        }
        
        mHero = hero;

        // Setup hero badge ID and type.
        if (mHero != null)
        {
            mHero.BadgeID = mID;
            mHeroType = mHero.Type;
        }
        // Handle respawns.
        else if (respawn != null)
        {
            // A respawn with no living hero takes this badge's id as its spawn order and supplies
            // the type for the icon.
            respawn.SpawnOrder = mID;
            mHeroType = respawn.HeroType;
        }

        mSelected = selected;

        // Icon and age badge are updated only when a type is known; an empty slot with no earlier
        // type keeps the default portrait.
        if ((mHeroNode != null) && (mHeroType != null))
        {
            if (!mHeroNode.OnStage)
            {
                AddChild(mHeroNode);
            }

            if (mHeroIcon != null)
            {
                mHeroIcon.SetSprite(mHeroType.Icon);
            }

            if (mAgeIndicator != null)
            {
                //Only show the badge if its not your age
                if (respawn == null || respawn.Age <= FApp.World.ControlPlayer.Age)
                {
                    // The age badge is removed when there is no respawn or the respawn's age is
                    // not above the controlling player's age.
                    mAgeIndicator.RemoveFromContainer();
                }
                else
                {
                    string spritelabel = String.Empty;
                    // Data holds the respawn age plus one; for example, age 1 gives Data 2 and
                    // sprite "Age02.png", and age 2 gives Data 3 and "Age03.png", while any other
                    // age leaves the label empty and hides the badge.
                    mAgeIndicator.Data = respawn.Age + 1;

                    if(respawn.Age == 1)
                    {
                        spritelabel = "Age02.png";
                    }
                    else if(respawn.Age == 2)
                    {
                        spritelabel = "Age03.png";
                    }

                    if(FUtil.Valid(spritelabel))
                    {
                        mAgeIndicator.SetBackground(spritelabel, false);
                    }
                    else
                    {
                        mAgeIndicator.RemoveFromContainer();
                    }
                }
            }
        }

        // The background is refreshed after the type and selected flag change, since both go into
        // its sprite name.
        SetHeroBackground();
       
        SyncHitpointBar();

        SyncTimer();

        SyncSquadEntries();

        HandleResize();
    }

    /// <summary>
    /// Shows a message naming the hero type and the age ordinal looked up from the button's Data
    /// (for example "HeroPicker.AgeOrdinal.2"); HeroType must be set when this runs.
    /// </summary>
    protected void HandleAgeIndicator(FUIButton button, FTouch touch)
    {
        if(button != null)
        {
            string ageOrdinal = FLoc.GetString("HeroPicker.AgeOrdinal." + button.Data);
            FApp.HUD.PageGame.CenterScreenMessage(FLoc.Format("HeroPicker.SlotAvailableAge.SpecifyHero", HeroType.VisibleName, ageOrdinal), Color.white, FHUD.DefaultErrorMessageDuration);
        }
    }

    protected void SetHeroBackground()
    {
        if (mHeroBackground == null)
        {
            return;
        }

        // The sprite name is the type's prefix (default "PortraitBgWater"), then "Selected" if
        // selected, then ".png"; with no type and selected this gives
        // "PortraitBgWaterSelected.png".
        string heroBackgroundPrefix = "PortraitBgWater";
        if (mHeroType != null)
        {
            heroBackgroundPrefix = mHeroType.GetButtonBackgroundPrefix();
        }
        string heroBackgroundSpriteName = heroBackgroundPrefix;;
        if(mSelected)
        {
            heroBackgroundSpriteName += "Selected";
        }
        
        heroBackgroundSpriteName += ".png";
        mHeroBackground.SetSprite(heroBackgroundSpriteName);
    }

    /// <summary>
    /// Runs once when the badge is added to stage and then on every update frame while it stays on
    /// stage.
    /// </summary>
    public void Sync()
    {
        SyncHitpointBar();

        SyncTimer();

        SyncSquadEntries();
        
        SyncAttentionHighlight();

        SyncActive();
    }

    protected void SyncHitpointBar()
    {
        if (mHeroHitpointBar == null)
        {
            return;
        }

        // The bar is shown only for a hero that is alive and not dying, and is re-added to the
        // hero node when it was removed; otherwise it is taken off screen.
        if ((mHero != null) &&
            (mHero.Alive) &&
            (!mHero.Dying) &&
            (mHeroHitpointBar != null))
        {
            if (!mHeroHitpointBar.OnStage)
            {
                mHeroNode.AddChild(mHeroHitpointBar);
            }
            
            mHeroHitpointBar.SetPercentage(mHero.GetHeroHealth(), false);
        }
        else
        {
            mHeroHitpointBar.RemoveFromContainer();
        }
    }

    /// <summary>
    /// The timer is the inverse of the hitpoint bar: hidden while the hero is alive and not dying,
    /// shown over the icon otherwise.
    /// </summary>
    protected void SyncTimer()
    {
        if ((mHeroTimer == null) || (mHeroIcon == null))
        {
            return;
        }

		if ((mHero != null) &&
			(mHero.Alive) &&
			(!mHero.Dying))
        {
            if (mHeroTimer.OnStage)
            {
                mHeroTimer.RemoveFromContainer();
            }
        }
        else
        {
            if (!mHeroTimer.OnStage)
            {
                mHeroIcon.AddChild(mHeroTimer);
                
                // The re-added timer is resized so it picks up its 72x72 constraint.
                ResizeChildren();
            }

            FHeroRespawn heroRespawn = FApp.World.ControlPlayer.GetHeroRespawnByBadgeID(mID);

            if (heroRespawn == null)
            {
                // With no respawn found for this badge the wipe stays full.
                mHeroTimer.percentage = 1.0f;
            }
            else
            {
                // The wipe shrinks as the respawn advances; progress 0.25 gives a percentage of
                // 0.75.
                mHeroTimer.percentage = 1.0f - heroRespawn.GetProgress();
            }
        }
    }
    
    /// <summary>
    /// Tints the icon grey only while a respawn for this badge exists and has not spawned; a living
    /// hero or a missing or spawned respawn leaves it white.
    /// </summary>
    protected void SyncActive()
    {
        if (mHeroIcon == null)
        {
            return;
        }

        if ((mHero != null) &&
            (mHero.Alive) &&
            (!mHero.Dying))
        {
            mHeroIcon.Color = Color.white;
        }
        else
        {
            FHeroRespawn heroRespawn = FApp.World.ControlPlayer.GetHeroRespawnByBadgeID(mID);

            if ((heroRespawn == null) || (heroRespawn.Spawned))
            {
                mHeroIcon.Color = Color.white;
            }
            else
            {
                mHeroIcon.Color = Color.grey;
            }
        }
    }

    protected void SyncSquadEntries()
    {
        // Every entry is removed when there is no hero, the hero is dead or dying, or its type is
        // not badged.
        if ((mHero == null) ||
	        (!mHero.Alive) ||
	        (mHero.Dying) ||
	        (!mHero.Type.Badged))
		{
            for (int squadEntryIndex = 0; squadEntryIndex < mSquadEntries.Count; squadEntryIndex++)
            {
                RemoveChild(mSquadEntries[squadEntryIndex]);
            }

			return;
		}

        // Add squad members and training units.
        int squadEntryIndex2 = 0;
        int trainActionIndex = 0;
        // Member index 0 of mHero.Units is skipped; entries start from index 1.
        int unitTypeUnitReferenceIndex = 1;
        bool squadEntryAdded = false;
        // At most MaximumSquadSize - 1 entries are filled, and never more than the six built; for
        // example, with MaximumSquadSize 4 and two listed units, entry 0 shows Units[1], entries 1
        // and 2 show the first two queued train actions, and entries 3 to 5 are removed below.
        while ((squadEntryIndex2 < (mHero.Type.MaximumSquadSize - 1)) &&
               (squadEntryIndex2 < mSquadEntries.Count))
        {
            FUnit squadMemberUnit = null;
            FItemType squadMemberUnitType = null;
            int squadMemberTrainingIndex = -1;

            if (unitTypeUnitReferenceIndex < mHero.Units.Count)
            {
                squadMemberUnit = mHero.Units[unitTypeUnitReferenceIndex].Unit;
                if (squadMemberUnit != null)
                {
                    squadMemberUnitType = squadMemberUnit.Type;
                }

                unitTypeUnitReferenceIndex++;
            }
            else
            {
                // Once the listed members run out, later entries show the queued train actions in
                // order. trainActionIndex only moves forward when a train action has at least one type.
                // An entry with no member and no train action is still placed on stage and set
                // with a null type and training index -1.
                FSquadActionTrain trainAction = mHero.AI.GetActionByType(FSquadAction.Types.Train, trainActionIndex, true) as FSquadActionTrain;
                if ((trainAction != null) &&
                    (trainAction.TrainTypes != null) &&
                    (trainAction.TrainTypes.Count > 0))
                {
                    squadMemberUnitType = trainAction.TrainTypes[0];
                    squadMemberTrainingIndex = trainActionIndex;

                    trainActionIndex++;
                }
            }

            FUIHeroSelectionPanelSquadEntry squadEntry = mSquadEntries[squadEntryIndex2];

            if (!squadEntry.OnStage)
            {
                AddChild(squadEntry);

                squadEntryAdded = true;
            }

            // NeedsSet keeps entries whose unit, type and training index are unchanged from being
            // set again every frame.
            if (squadEntry.NeedsSet(squadMemberUnit, squadMemberUnitType, squadMemberTrainingIndex))
            {
                squadEntry.SetItemType(squadMemberUnit, squadMemberUnitType, squadMemberTrainingIndex);
            }

            squadEntryIndex2++;

            if (squadEntryIndex2 > mSquadEntries.Count)
            {
                break;
            }
        }

        // Remove any other entries.
        for (; squadEntryIndex2 < mSquadEntries.Count; squadEntryIndex2++)
        {
            // Entries past the filled count are taken off stage but kept in the list for later
            // reuse.
            RemoveChild(mSquadEntries[squadEntryIndex2]);
        }

        // Resizing runs only when an entry was newly put on stage, so frames with no change skip
        // it.
        if (squadEntryAdded)
        {
            ResizeChildren();
        }
    }

    public override void HandleAddedToStage()
    {
        base.HandleAddedToStage();

        // Only Update as long as added to stage.
        Futile.Instance.SignalUpdate -= HandleUpdate;
        // The handler is removed before being added so repeated stage entries leave one
        // subscription, and Sync runs at once so the badge is current on its first frame.
        Futile.Instance.SignalUpdate += HandleUpdate;

        Sync();
    }

    public override void HandleRemovedFromStage()
    {
        base.HandleRemovedFromStage();

        // Unsubscribing stops per-frame syncing while the badge is off stage.
        Futile.Instance.SignalUpdate -= HandleUpdate;
    }

    protected override void HandleUpdate()
    {
        base.HandleUpdate();

        Sync();
    }

    /// <summary>
    /// Returns true and sets progress to 1 minus the current train progress (0.4 done gives 0.6)
    /// only when the hero's AI is training, the train action at index exists (the same lookup
    /// SyncSquadEntries uses) and its current type is it; otherwise progress stays 0.
    /// </summary>
    public bool IsTraining(FItemType it, int index, out float progress)
    {
        progress = 0.0f;

        if ((mHero == null) ||
            (mHero.AI == null) ||
            (it == null))
        {
            return (false);
        }
        
        if (!mHero.AI.IsTraining)
        {
            return (false);
        }

        FSquadActionTrain trainAction = mHero.AI.GetActionByType(FSquadAction.Types.Train, index, true) as FSquadActionTrain;
        if (trainAction == null)
        {
            return (false);
        }

        if(trainAction.GetCurrentTrainType() != it)
        {
            return (false);
        }

        progress = 1.0f - trainAction.GetCurrentTrainProgress();

        return(true);
    }

    /// <summary>
    /// Handles a press on the badge background; it does nothing when there is no world.
    /// </summary>
    protected void HandlePress(FUICollider collider, FTouch touch)
    {
        if (FApp.World == null)
        {
            return;
        }

        bool doubletap = false;

        // mTapTime is updated on every press, so presses at 10.0 and 10.2 with a 0.3 timeout count
        // as a double press, and a third press at 10.4 counts as another.
        float dt = Time.time - mTapTime;
        if (dt <= FApp.PlayerData.DoubleTapTimeout)
        {
            doubletap = true;
        }
        mTapTime = Time.time;

        if (doubletap)
        {
            if ((mHero != null) &&
                (!mHero.Dying) &&
                (mHero.Alive))
            {
                // A double press centers the camera on a living hero, or else on the controlling
                // player's initial spawn point squad.
                FApp.World.CenterCameraOnSquad(mHero);
            }
            else if ((FApp.World.ControlPlayer != null) && (FApp.World.ControlPlayer.InitialSpawnPointSquad != null))
            {
                FApp.World.CenterCameraOnSquad(FApp.World.ControlPlayer.InitialSpawnPointSquad);
            }
        }
        else
        {
            if ((mHero != null) &&
                (!mHero.Dying) &&
                (mHero.Alive))
            {
                // A press reselects when the hero is not selected or other squads are selected
                // too, leaving this hero as the only selection.
                if ((!mSelected) || (FApp.World.SelectedSquads.Count > 1))
                {
                    FApp.World.ClearAllSelection(true);
                    FApp.World.SelectSquad(mHero, true);
                }
            }
	        else if(mAgeIndicator != null && mAgeIndicator.OnStage)
	        {
				// A slot waiting on a higher age plays a button sound and shows the same message
				// as HandleAgeIndicator.
				FApp.SoundManager.PlaySoundSet("UIButton");
				string ageOrdinal = FLoc.GetString("HeroPicker.AgeOrdinal." + mAgeIndicator.Data);
				FApp.HUD.PageGame.CenterScreenMessage(FLoc.Format("HeroPicker.SlotAvailableAge.SpecifyHero", HeroType.VisibleName, ageOrdinal), Color.white, FHUD.DefaultErrorMessageDuration);
	        }
            else
            {
	            // Any other slot plays the fail sound and bounces to 1.1 scale and back over 0.2
	            // s; stopping running actions first keeps an earlier scale tween from running
	            // alongside it.
	            FApp.SoundManager.PlaySoundSet("UIFail");
                StopAllActions();

                FNodeActionSequence action = new FNodeActionSequence();
                action.AddAction(new FNodeActionTweenPropertyToFloat(0.1f, "Scale", 1.1f, GoEaseType.SineInOut));
                action.AddAction(new FNodeActionTweenPropertyToFloat(0.1f, "Scale", 1.0f, GoEaseType.SineInOut));
                AddAction(action);
            }
        }

        // Telemetry is sent for every press that reaches this point, whichever branch ran.
        FApp.World.SendConditionalUITelemetry("button", collider.Name);
    }

    protected void HandleRelease(FUICollider collider, FTouch touch)
    {
    }

    /// <summary>
    /// A cancelled touch drops the selected look; a release does nothing.
    /// </summary>
    protected void HandleCancel(FUICollider collider, FTouch touch)
    {
        Unselect();
    }

    /// <summary>
    /// Does nothing when already selected; otherwise switches to the selected background and tweens
    /// scale to 1.1 over 0.1 s.
    /// </summary>
    public void Select()
    {
        if (mSelected)
        {
            return;
        }
        mSelected = true;
        SetHeroBackground();

        StopAllActions();

        FNodeActionSequence action = new FNodeActionSequence();
        action.AddAction(new FNodeActionTweenPropertyToFloat(0.1f, "Scale", 1.1f, GoEaseType.SineInOut));
        AddAction(action);
    }

    /// <summary>
    /// Mirror of Select: swaps back to the plain background and tweens scale to 1.0.
    /// </summary>
    public void Unselect()
    {
        if (!mSelected)
        {
            return;
        }
        mSelected = false;
        SetHeroBackground();

        StopAllActions();

        FNodeActionSequence action = new FNodeActionSequence();
        action.AddAction(new FNodeActionTweenPropertyToFloat(0.1f, "Scale", 1.0f, GoEaseType.SineInOut));
        AddAction(action);
    }

    /// <summary>
    /// Only the background collider is switched; the age badge button keeps its own input.
    /// </summary>
    public void EnableColliders(bool enable)
    {
        if (mBackgroundCollider != null)
        {
            mBackgroundCollider.Enabled = enable;
        }
    }

    /// <summary>
    /// Only one highlight exists at a time, so a call while one is showing does nothing.
    /// </summary>
    public void DoAttentionHighlight()
    {
        if(mAttentionHighlight != null)
        {
            return;
        }

        mAttentionHighlight = new FGameObjectNode("Prefabs/FX/FX-FTUE-UnitSidePanel");
    
        // When the prefab has no game object the node is still kept, and since the timer is not
        // refreshed the next SyncAttentionHighlight removes it.
        if((mAttentionHighlight == null) || (mAttentionHighlight.GameObj == null))
        {
            return;
        }

        // Rotating the effect 180 degrees about Y before attaching it sets the side the effect
        // faces.
        mAttentionHighlight.GameObj.transform.Rotate(0.0f, 180.0f, 0.0f);
        
        AddChild(mAttentionHighlight);

        mAttentionHighlight.MoveToTop();
        // The highlight lasts 0.5 s, counted down once per Sync, so about 30 frames at 60 frames
        // per second.
        mAttentionHighlightTimer = 0.5f;

        StopAllActions();
        
        FNodeActionSequence action = new FNodeActionSequence();
        action.AddAction(new FNodeActionTweenPropertyToFloat(0.1f, "Scale", 1.2f, GoEaseType.SineInOut));
        action.AddAction(new FNodeActionTweenPropertyToFloat(0.1f, "Scale", 1.0f, GoEaseType.SineInOut));
        AddAction(action);
    }

    public void SyncAttentionHighlight()
    {
        if(mAttentionHighlight == null)
        {
            return;
        }
        
        mAttentionHighlightTimer -= Time.deltaTime;

        if(mAttentionHighlightTimer > 0.0f)
        {
            return;
        }
        
        // Once the timer reaches zero the effect is cleaned up and the field cleared, allowing
        // DoAttentionHighlight to run again.
        FNode.Cleanup(mAttentionHighlight);
        mAttentionHighlight = null;
    }
}
