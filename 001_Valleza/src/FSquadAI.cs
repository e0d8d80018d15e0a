/*
 * Runs the per-squad decision layer: it holds a list of FSquadAction objects, starts new actions
 * through the Do* methods, updates them each frame, and removes those that report completion. Most
 * Do* methods first call DoStop, which clears the current control actions unless a commanded
 * action blocks an uncommanded request, then create, initialize and start a concrete action and
 * add it only when Start succeeds. Automatic behaviour (auto-attack, auto-heal, auto-collect,
 * herding) gathers candidate squads into one shared scratch list, narrows it with the Filter*
 * methods and picks one with the Find* methods. A leash point limits how far uncommanded behaviour
 * may drag the squad; Update returns it to that point when it strays. Initialize must run before
 * Update, and Update starts the squad's built-in production, farm or bird actions on its first
 * call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FSquadAI
{
    /// <summary>
    /// Squad this AI drives; set by Initialize, and most methods return early or fail without it.
    /// </summary>
    protected FSquad mSquad;
    /// <summary>
    /// All actions currently owned by this AI, in the order they were added; order matters because
    /// GetControlAction and the index-based lookups take the first match. The 10 is only the list's
    /// initial capacity.
    /// </summary>
    protected List<FSquadAction> mActions = new List<FSquadAction>(10);
    /// <summary>
    /// Scratch list reused by DoSearchAutoAttack, PickBestHealTarget, FindCollectTarget and
    /// FindHerdTarget; each clears it before filling, so its contents are only meaningful until the
    /// next of those calls.
    /// </summary>
    protected List<FSquad> mSearchSquads = new List<FSquad>(256);
    /// <summary>
    /// Anchor that uncommanded behaviour is measured from; set on the first update, moved along
    /// while a commanded control action runs, and used by FilterSquadsByLeash and the
    /// return-to-leash check in Update.
    /// </summary>
    protected Vector3 mLeashPoint = Vector3.zero;
    /// <summary>
    /// Set again by Initialize so the next Update runs FirstUpdate once before anything else.
    /// </summary>
    protected bool mFirstUpdate = true;
    public List<FSquadAction> Actions { get { return mActions; } }
    /// <summary>
    /// True when an Idle action sits directly in the list (children are not searched), or when the
    /// list is empty; any other action, persistent ones included, makes the squad count as busy.
    /// </summary>
    public bool IsIdle
    {
        get
        {
            if ( HasAction( FSquadAction.Types.Idle, false ) == true )
            {
                return true;
            }
            if ( mActions.Count > 0 )
            {
                return false;
            }

            return true;
        }
    }
    /// <summary>
    /// Unlike the other Is* checks this one uses HasAction's default, so a Move action nested
    /// inside another action, for example inside a Work action, also counts.
    /// </summary>
    public bool IsMoving
    {
        get
        {
            return HasAction( FSquadAction.Types.Move );
        }
    }
    public bool IsWorking
    {
        get
        {
            return HasAction( FSquadAction.Types.Work, false );
        }
    }
    public bool IsTraining
    {
        get
        {
            return HasAction( FSquadAction.Types.Train, false );
        }
    }
    public bool IsCollecting
    {
        get
        {
            return HasAction( FSquadAction.Types.Collect, false );
        }
    }
    public bool IsShielding
    {
        get
        {
            return HasAction( FSquadAction.Types.Shield, false );
        }
    }
    /// <summary>
    /// The answer depends only on the first Train action that GetActionByType finds, child actions
    /// included; the loop just makes an empty action list return false.
    /// </summary>
    public bool IsResearching
    {
        get
        {
            for ( int i = 0; i < mActions.Count; ++i )
            {
                FSquadActionTrain trainingAction = GetActionByType( FSquadAction.Types.Train, 0, true ) as FSquadActionTrain;
                if ( trainingAction != null && trainingAction.IsResearching == true )
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Same lookup as IsResearching: only the first Train action found, including children, is
    /// asked whether it is upgrading.
    /// </summary>
    public bool IsUpgrading
    {
        get
        {
            for ( int i = 0; i < mActions.Count; ++i )
            {
                FSquadActionTrain trainingAction = GetActionByType( FSquadAction.Types.Train, 0, true ) as FSquadActionTrain;
                if ( trainingAction != null && trainingAction.IsUpgrading == true )
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// A Move action can exist without the squad travelling; this is true only when the first Move
    /// action, including nested ones, is in its Move state.
    /// </summary>
    public bool IsActuallyMoving
    {
        get
        {
            FSquadActionMove moveAction = GetActionByType(FSquadAction.Types.Move, 0, true) as FSquadActionMove;
            if (moveAction != null && moveAction.State == FSquadActionMove.States.Move)
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// True when the first Move action found is waiting for a new path rather than travelling.
    /// </summary>
    public bool IsMovePaused
    {
        get
        {
            FSquadActionMove moveAction = GetActionByType(FSquadAction.Types.Move, 0, true) as FSquadActionMove;
            if (moveAction != null && moveAction.State == FSquadActionMove.States.WaitForRepath)
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// True only when the first Work action found, including nested ones, is in its Work state, not
    /// just present.
    /// </summary>
    public bool IsActuallyWorking
    {
        get
        {
            FSquadActionWork workAction = GetActionByType(FSquadAction.Types.Work, 0, true) as FSquadActionWork;
            if (workAction != null && workAction.State == FSquadActionWork.States.Work)
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Game-time stamps kept for other code; in this class only LastDamageTime (set in DamageTaken)
    /// and the two squad-power values (in TrackSquadPowerUse and CanUseSquadPower) are written or
    /// read.
    /// </summary>
    public float LastMoveTime { get; set; }
    public float LastWorkTime { get; set; }
    public float LastDamageTime { get; set; }
    public float LastSquadPowerTime { get; set; }
    public float NextSquadPowerTimer { get; set; }
    /// <summary>
    /// Set by DoPause and cleared by DoUnpause; DoWork, DoCollect and DoMove read it so actions
    /// started while paused begin paused.
    /// </summary>
    protected bool mPaused;
    public bool IsPaused { get { return this.mPaused; } }

    /// <summary>
    /// Binds the AI to its squad and resets the timers; it does not clear mActions, so calling it
    /// on a reused instance keeps any actions already queued.
    /// </summary>
    public void Initialize( FSquad s )
    {
        mSquad = s;
        mFirstUpdate = true;
        LastMoveTime = 0.0f;
        LastWorkTime = 0.0f;
        LastDamageTime = 0.0f;
        LastSquadPowerTime = 0.0f;
        NextSquadPowerTimer = 0.0f;
    }
    /// <summary>
    /// Picks the action that currently steers the squad: the first non-persistent action that
    /// requires control, else the first non-persistent one. Example: for [persistent Farm, Shield
    /// (no control), Move (control)] it returns Move; without the Move it returns Shield; with only
    /// persistent actions it returns null.
    /// </summary>
    public FSquadAction GetControlAction()
    {
        if ( mActions == null )
        {
            return null;
        }
        FSquadAction firstNonPersistentAction = null;
        for ( int i = 0; i < mActions.Count; ++i )
        {
            if ( mActions[i].Persistent == false )
            {
                if ( mActions[i].RequiresControl == true )
                {
                    return mActions[i];
                }
                else if ( firstNonPersistentAction == null )
                {
                    firstNonPersistentAction = mActions[i];
                }
            }
        }
        return firstNonPersistentAction;
    }
    /// <summary>
    /// Null when there is no control action or when that action has no target.
    /// </summary>
    public FSquad GetTargetSquad()
    {
        FSquadAction controlAction = GetControlAction();
        if ( controlAction == null )
        {
            return null;
        }
        return controlAction.TargetSquad;
    }
    public FSquadAction GetActionByID( int id )
    {
        for ( int i = 0; i < mActions.Count; ++i )
        {
            if ( mActions[i].ID == id )
            {
                return mActions[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Counts actions, optionally leaving out persistent ones and ones that do not require control.
    /// Update calls it with both false, so only non-persistent control actions decide whether an
    /// idle action is needed.
    /// </summary>
    public int GetActionCount( bool countPersistent, bool countNonControl )
    {
        int count = 0;
        for ( int i = 0; i < mActions.Count; ++i )
        {
            if ( mActions[i].Persistent == true && countPersistent == false )
            {
                continue;
            }
            if ( mActions[i].RequiresControl == false && countNonControl == false )
            {
                continue;
            }

            ++count;
        }
        return count;
    }
    /// <summary>
    /// Counts only top-level actions of the type; nested child actions are not included.
    /// </summary>
    public int GetActionCountByType( FSquadAction.Types type )
    {
        int count = 0;
        for ( int i = 0; i < mActions.Count; ++i )
        {
            if ( mActions[i].Type == type )
            {
                ++count;
            }
        }
        return count;
    }
    /// <summary>
    /// Returns the index-th action of the type, counting top-level matches and, when countChild is
    /// set, the child match each top-level action reports, in list order. Example: list [Work(child
    /// Move), Move] with type Move: index 0 gives the Work's child Move, index 1 the top-level
    /// Move, index 2 gives null.
    /// </summary>
    public FSquadAction GetActionByType( FSquadAction.Types type, int index = 0, bool countChild = true )
    {
        int typeIndex = 0;
        for ( int i = 0; i < mActions.Count; ++i )
        {
            if ( mActions[i].Type == type )
            {
                if ( typeIndex == index )
                {
                    return mActions[i];
                }
                ++typeIndex;
            }
            if ( countChild == true )
            {
                FSquadAction childAction = mActions[i].HasAction( type, true );
                if ( childAction != null )
                {
                    if ( typeIndex == index )
                    {
                        return childAction;
                    }
                    ++typeIndex;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Does not check for duplicates, so the same action object added twice would be updated twice
    /// per frame.
    /// </summary>
    protected bool AddAction( FSquadAction newAction )
    {
        if ( newAction == null )
        {
            return false;
        }
        mActions.Add( newAction );

        return true;
    }
    /// <summary>
    /// Cancel runs only on request, but Release always runs before the action leaves the list, so a
    /// removed action is always released.
    /// </summary>
    public bool RemoveAction( FSquadAction action, bool cancelAction )
    {
        if ( action == null )
        {
            return false;
        }
        if ( cancelAction == true )
        {
            action.Cancel();
        }
        action.Release();

        mActions.Remove( action );

        return true;
    }
    /// <summary>
    /// Each flag opts a category in; an action that falls into any excluded category is kept.
    /// DoStop passes all false, so persistent, non-control and post-game-persistent actions survive
    /// a stop, while Release passes all true to empty the list. Actions are released but not
    /// cancelled.
    /// </summary>
    public void RemoveAllActions( bool includePersistent, bool includeNonControl, bool includePostGamePersistent )
    {
        for ( int i = 0; i < mActions.Count; ++i )
        {
            if ( mActions[i].Persistent == true && includePersistent == false )
            {
                continue;
            }
            if ( mActions[i].RequiresControl == false && includeNonControl == false )
            {
                continue;
            }
            if ( mActions[i].PostGamePersistent == true && includePostGamePersistent == false )
            {
                continue;
            }

            // Release comes before RemoveAt, and i steps back so the element that shifts into slot
            // i is not skipped.
            mActions[i].Release();
            mActions.RemoveAt( i );
            --i;
        }
    }
    /// <summary>
    /// Only top-level Train actions are removed; Train actions nested inside other actions stay.
    /// </summary>
    public void RemoveAllTrainActions( bool cancelAction )
    {
        for ( int i = 0; i < mActions.Count; ++i )
        {
            if ( mActions[i].Type != FSquadAction.Types.Train )
            {
                continue;
            }
            if ( cancelAction == true )
            {
                mActions[i].Cancel();
            }
            mActions[i].Release();
            mActions.RemoveAt( i );
            --i;
        }
    }
    /// <summary>
    /// The index counts top-level Train actions only, matching GetActionCountByType rather than
    /// GetActionByType with children. Returns false when fewer than index+1 Train actions exist.
    /// </summary>
    public bool RemoveTrainAction( int index, bool cancelAction )
    {
        int typeIndex = 0;
        for ( int i = 0; i < mActions.Count; ++i )
        {
            if ( mActions[i].Type != FSquadAction.Types.Train )
            {
                continue;
            }
            if ( typeIndex == index )
            {
                if ( cancelAction == true )
                {
                    mActions[i].Cancel();
                }
                mActions[i].Release();
                mActions.RemoveAt( i );

                return true;
            }
            ++typeIndex;
        }
        return false;
    }
    /// <summary>
    /// Tear-down: every action is released and removed, whatever its flags, without being
    /// cancelled.
    /// </summary>
    public void Release()
    {
        RemoveAllActions( true, true, true );
    }
    /// <summary>
    /// Searches top-level action types and, when countChild is set, asks each action for a matching
    /// child; the first hit in either form returns true.
    /// </summary>
    public bool HasAction( FSquadAction.Types t, bool countChild = true )
    {
        for ( int i = 0; i < mActions.Count; ++i )
        {
            if ( mActions[i].Type == t )
            {
                return true;
            }
            if ( countChild == true )
            {
                FSquadAction childAction = mActions[i].HasAction( t, countChild );
                if ( childAction != null )
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Each Filter* method edits the passed list in place and stops early, leaving the list
    /// untouched, when there is no world, no squad or no list; removals step the index back so no
    /// element is skipped.
    /// </summary>
    public void FilterSquadsByAlive( List<FSquad> squads )
    {
        if ( FApp.World == null || mSquad == null )
        {
            return;
        }
        if ( squads == null )
        {
            return;
        }
        for ( int i = 0; i < squads.Count; ++i )
        {
            if ( squads[i].Alive == false )
            {
                squads.RemoveAt(i);
                --i;
            }
        }
    }
    /// <summary>
    /// Distance comes from DistanceToSquad from this squad. With keepLessThan true only squads
    /// farther than the limit go; with false only nearer ones go, so a squad exactly at the limit
    /// stays in both modes.
    /// </summary>
    public void FilterSquadsByDistance( List<FSquad> squads, float distance, bool keepLessThan = true )
    {
        if ( FApp.World == null || mSquad == null )
        {
            return;
        }
        if ( squads == null )
        {
            return;
        }
        for ( int i = 0; i < squads.Count; ++i )
        {
            float dist = mSquad.DistanceToSquad( squads[i] );
            if ( keepLessThan == true )
            {
                if ( dist > distance )
                {
                    squads.RemoveAt(i);
                    --i;
                }
            }
            else
            {
                if ( dist < distance )
                {
                    squads.RemoveAt(i);
                    --i;
                }
            }
        }
    }
    /// <summary>
    /// Drops targets this squad cannot hit because they are closer than its attack tool's minimum
    /// range; a target with no attack tool returned for it is dropped too. Example: minimum range
    /// 3, target at distance 2 is removed, at 3 it stays.
    /// </summary>
    public void FilterSquadsByMinimumRange( List<FSquad> squads )
    {
        if ( FApp.World == null || mSquad == null )
        {
            return;
        }
        if ( squads == null )
        {
            return;
        }
        for ( int i = 0; i < squads.Count; ++i )
        {
            bool beyondMinimumRange = false;
            FItemType primaryItem = mSquad.GetPrimaryTool(squads[i], "Attack");
            if ( primaryItem != null )
            {
                float dist = mSquad.DistanceToSquad(squads[i]);
                if ( dist >= primaryItem.MinimumRange )
                {
                    beyondMinimumRange = true;
                }
            }
            if ( beyondMinimumRange == false )
            {
                squads.RemoveAt(i);
                --i;
            }
        }
    }
    /// <summary>
    /// Measures from the leash point, not the squad, and allows the range for that target on top.
    /// Example: leash distance 10 and range 2 keep a target up to 12 from the leash point; a power
    /// name switches the range to that power's range.
    /// </summary>
    public void FilterSquadsByLeash( List<FSquad> squads, string powerName = null )
    {
        if ( FApp.World == null || mSquad == null )
        {
            return;
        }
        if ( squads == null )
        {
            return;
        }
        for ( int i = 0; i < squads.Count; ++i )
        {
            float dist = mSquad.DistanceToSquad(squads[i], mLeashPoint);
            float extraDist = 0.0f;
            if ( string.IsNullOrEmpty(powerName) == false )
            {
                extraDist = mSquad.CalculateRangeForTarget(squads[i], powerName);
            }
            else
            {
                extraDist = mSquad.CalculateRangeForTarget(squads[i]);
            }

            if ( dist > (mSquad.Type.LeashDistance + extraDist) )
            {
                squads.RemoveAt(i);
                --i;
            }
        }
    }
    /// <summary>
    /// Keeps squads whose ally status equals the flag; with false every non-ally stays, neutral
    /// squads included if IsAlly reports them as not allied.
    /// </summary>
    public void FilterSquadsByAlliance( List<FSquad> squads, bool allies )
    {
        if ( FApp.World == null || mSquad == null )
        {
            return;
        }
        if ( squads == null )
        {
            return;
        }
        for ( int i = 0; i < squads.Count; ++i )
        {
            bool isAlly = mSquad.Player.IsAlly(squads[i].PlayerID);
            if ( isAlly != allies )
            {
                squads.RemoveAt(i);
                --i;
            }
        }
    }
    /// <summary>
    /// Keeps squads whose enemy status equals the flag; FindCollectTarget passes false so allied
    /// and neutral targets remain and only enemies go.
    /// </summary>
    public void FilterSquadsByEnemyAlliance( List<FSquad> squads, bool enemies )
    {
        if ( FApp.World == null || mSquad == null )
        {
            return;
        }
        if ( squads == null )
        {
            return;
        }
        for ( int i = 0; i < squads.Count; ++i )
        {
            bool isEnemy = mSquad.Player.IsEnemy(squads[i].PlayerID);
            if ( isEnemy != enemies )
            {
                squads.RemoveAt(i);
                --i;
            }
        }
    }
    /// <summary>
    /// Removes only the first entry with this squad's ID, then stops.
    /// </summary>
    public void FilterOutSelf( List<FSquad> squads )
    {
        if ( FApp.World == null || mSquad == null )
        {
            return;
        }
        if ( squads == null )
        {
            return;
        }
        for ( int i = 0; i < squads.Count; ++i )
        {
            if ( squads[i].ID == mSquad.ID )
            {
                squads.RemoveAt(i);
                break;
            }
        }
    }
    /// <summary>
    /// Linear scan keeping the nearest (or farthest) squad; ties keep the earlier one. Example:
    /// distances [5, 3, 3, 8] pick index 1 when closest, index 3 otherwise. Returns null for an
    /// empty list.
    /// </summary>
    public FSquad FindSquadByDistance( List<FSquad> squads, bool closest )
    {
        if ( FApp.World == null || mSquad == null )
        {
            return null;
        }
        if ( squads == null )
        {
            return null;
        }
        FSquad pickedSquad = null;
        float pickedSquadDist = 0.0f;
        for ( int i = 0; i < squads.Count; ++i )
        {
            float dist = mSquad.DistanceToSquad(squads[i]);
            if ( pickedSquad == null )
            {
                pickedSquad = squads[i];
                pickedSquadDist = dist;
            }
            else if ( (closest == true && dist < pickedSquadDist) || (closest == false && dist > pickedSquadDist) )
            {
                pickedSquad = squads[i];
                pickedSquadDist = dist;
            }
        }
        return pickedSquad;
    }
    /// <summary>
    /// Same selection as FindSquadByDistance but skips squads CanHealSquad rejects, and reports the
    /// heal power that belongs to the chosen squad; healPower is null whenever nothing is picked.
    /// </summary>
    public FSquad FindHealableSquadByDistance( List<FSquad> squads, bool closest, out FPowerEntry healPower )
    {
        healPower = null;
        if ( FApp.World == null || mSquad == null )
        {
            return null;
        }
        if ( squads == null )
        {
            return null;
        }
        FSquad pickedSquad = null;
        float pickedSquadDist = 0.0f;
        for ( int i = 0; i < squads.Count; ++i )
        {
            FPowerEntry curHealPower;
            if ( mSquad.CanHealSquad(squads[i], out curHealPower) == false )
            {
                continue;
            }
            float dist = mSquad.DistanceToSquad(squads[i]);
            if ( pickedSquad == null )
            {
                pickedSquad = squads[i];
                pickedSquadDist = dist;
                healPower = curHealPower;
            }
            else if ( (closest == true && dist < pickedSquadDist) || (closest == false && dist > pickedSquadDist) )
            {
                pickedSquad = squads[i];
                pickedSquadDist = dist;
                healPower = curHealPower;
            }
        }
        return pickedSquad;
    }
    /// <summary>
    /// Skips collection sites that DoesCollectionSiteHaveWorkers reports as already worked, with
    /// this squad passed in, then picks by distance among the rest.
    /// </summary>
    public FSquad FindCollectableSquadByDistance( List<FSquad> squads, bool closest )
    {
        if ( FApp.World == null || mSquad == null )
        {
            return null;
        }
        if ( squads == null )
        {
            return null;
        }
        FSquad pickedSquad = null;
        float pickedSquadDist = 0.0f;
        for ( int i = 0; i < squads.Count; ++i )
        {
            if ( FApp.World.DoesCollectionSiteHaveWorkers(squads[i], mSquad) == true )
            {
                continue;
            }
            float dist = mSquad.DistanceToSquad(squads[i]);
            if ( pickedSquad == null )
            {
                pickedSquad = squads[i];
                pickedSquadDist = dist;
            }
            else if ( (closest == true && dist < pickedSquadDist) || (closest == false && dist > pickedSquadDist) )
            {
                pickedSquad = squads[i];
                pickedSquadDist = dist;
            }
        }
        return pickedSquad;
    }
    /// <summary>
    /// Per-frame driver: first-update setup, leash enforcement, then action updates, then idle
    /// fallback. Nothing runs while the world is missing or the squad is dead or unset.
    /// </summary>
    public virtual void Update( float deltaTime )
    {
        if ( FApp.World == null )
        {
            return;
        }
        if ( mSquad == null || mSquad.Alive == false )
        {
            return;
        }

        // Remembers that this frame was the first, because FirstUpdate clears mFirstUpdate before
        // the idle decision below needs it.
        bool firstUpdate = false;
        if ( mFirstUpdate == true )
        {
            firstUpdate = true;
            FirstUpdate(deltaTime);
        }

        // Leash handling only applies to squad types that have a leash.
        if ( mSquad.Alive == true && mSquad.Type.HasLeash == true )
        {
            FSquadAction controlAction = GetControlAction();
            if ( controlAction != null && controlAction.CommandID >= 0 )
            {
                // While a commanded control action (command ID 0 or more) runs, the leash point
                // follows the squad so the player's destination becomes the new anchor.
                mLeashPoint = mSquad.Position;
            }
            else
            {
                // Height is ignored so slopes do not count toward the leash. Example: leash
                // distance 8 and a horizontal offset of (6, 0, 8) gives 10, so the squad is
                // stopped and run back.
                Vector3 delta = mSquad.Position - mLeashPoint;
                delta.y = 0.0f;
                float dist = delta.magnitude;
                if ( dist > mSquad.Type.LeashDistance )
                {
                    DoStop( true, -1 );
                    DoMove( mLeashPoint, -1, 0, FSquadAction.MoveTypes.Run );
                }
            }
        }

        // Collects whether any action that completes this frame asked for a quick idle, so the
        // idle started below can use its short form.
        bool quickIdle = false;
        for ( int i = 0; i < mActions.Count; ++i )
        {
            FSquadAction action = mActions[i];
            action.Update( deltaTime );
            if ( action.IsComplete == true )
            {
                if ( action.QuickIdleAfterFinish == true )
                {
                    quickIdle = true;
                }

                action.Release();
                // The completed action is released and removed while iterating; the index steps
                // back to revisit the slot that shifted down.
                mActions.Remove( action );
                --i;

            }
        }

        // Only non-persistent control actions count, so a squad running just persistent or
        // background actions still gets an idle action if its type has one.
        int activeActionCount = GetActionCount( false, false );
        if ( mSquad.Type.HasIdleAction == true && activeActionCount <= 0 && mSquad.Alive == true )
        {
            // The very first idle after setup is always quick.
            if ( firstUpdate == true )
            {
                quickIdle = true;
            }

            DoIdle( quickIdle );
        }
    }
    /// <summary>
    /// Starts the squad type's always-running behaviour. A non-null production list takes
    /// precedence, starting one auto-gather per entry even if that list is empty; otherwise farm
    /// buildings and collection sites get auto-farm and birds get auto-bird.
    /// </summary>
    protected void FirstUpdate(float deltaTime)
    {
        mLeashPoint = mSquad.Position;

        if ( mSquad.Type.Productions != null )
        {
            for ( int i = 0; i < mSquad.Type.Productions.Count; ++i )
            {
                FProductionEntry production = mSquad.Type.Productions[i];
                DoAutoGather(production.LootTable, production.Frequency);
            }
        }
        else if (mSquad.Type.IsType(FApp.ItemTypeManager.AbstractTypeIDs.FarmBuilding) == true 
                 || mSquad.Type.IsType(FApp.ItemTypeManager.AbstractTypeIDs.CollectionSite) == true)
        {
            DoAutoFarm();
        }
        else if ( mSquad.Type.IsType(FApp.ItemTypeManager.AbstractTypeIDs.Birds) == true )
        {
            DoAutoBird();
        }

        mFirstUpdate = false;
    }
    /// <summary>
    /// Only non-persistent actions can block a stop. A stop is refused if any of them is not
    /// stoppable, or if one carries a command ID of 0 or more while the new request has a negative
    /// ID, so automatic behaviour cannot replace a commanded action.
    /// </summary>
    public bool CanStopActions( int newCommandID )
    {
        for ( int i = 0; i < mActions.Count; ++i )
        {
            if ( mActions[i].Persistent == true )
            {
                continue;
            }
            if ( mActions[i].Stoppable == false )
            {
                return false;
            }
            if ( mActions[i].CommandID >= 0 && newCommandID < 0 )
            {
                return false;
            }
        }
        return true;
    }
    public void UpdateLeashToCurrentPosition()
    {
        if (mSquad != null)
        {
            mLeashPoint = mSquad.Position;
        }
    }
    /// <summary>
    /// With force set, the CanStopActions check is skipped and the stop always succeeds.
    /// </summary>
    public bool DoStop( bool force, int newCommandID )
    {
        if ( force == false && CanStopActions(newCommandID) == false )
        {
            return false;
        }
        // remove all the actions
        RemoveAllActions(false, false, false);

        return true;
    }
    /// <summary>
    /// Goes through the unforced stop with a negative command ID, so a commanded or unstoppable
    /// action prevents the idle from starting.
    /// </summary>
    public bool DoIdle( bool quickIdle )
    {
        if ( DoStop( false, -1 ) == false )
        {
            return false;
        }
        FSquadActionIdle action = new FSquadActionIdle();
        action.Initialize( mSquad );
        if ( action.Start(quickIdle) == false )
        {
            return false;
        }
        AddAction(action);

        return true;
    }
    /// <summary>
    /// Note: does a stop on actions, does not ignore
    /// </summary>
    public bool DoWork( FSquad target, int squadCommandID, int commandID, string powerName, bool autoAttack = false )
    {
        // Fails without changing anything when there is no target or the stop is refused; if Start
        // fails after a successful stop, the old actions are already gone and nothing replaces
        // them.
        if ( target == null )
        {
            return false;
        }
        if ( DoStop( false, commandID ) == false )
        {
            return false;
        }
        FSquadActionWork action = new FSquadActionWork();
        action.Initialize( mSquad );
        action.SquadCommandID = squadCommandID;
        action.CommandID = commandID;
        action.AutoAttack = autoAttack;
        if ( action.Start(target, FSquadAction.MoveTypes.Run, powerName) == false )
        {
            return false;
        }
        if ( IsPaused == true )
        {
            action.DoPause();
        }
        AddAction(action);

        return true;
    }
    /// <summary>
    /// collectionResourceID stays -1 on every failure and is filled from the started action only
    /// after Start succeeds.
    /// </summary>
    public bool DoCollect( FSquad target, int squadCommandID, int commandID, out int collectionResourceID )
    {
        collectionResourceID = -1;
        if ( target == null )
        {
            return false;
        }
        if ( DoStop( false, commandID ) == false )
        {
            return false;
        }
        FSquadActionCollect action = new FSquadActionCollect();
        action.Initialize( mSquad );
        action.SquadCommandID = squadCommandID;
        action.CommandID = commandID;
        // The start range is the squad's range for this target under the "Collect" power.
        float range = mSquad.CalculateRangeForTarget(target, "Collect");
        if ( action.Start(target, range, FSquadAction.MoveTypes.Run) == false )
        {
            return false;
        }
        collectionResourceID = action.ResourceID;
        // New actions start unpaused, so while the AI is paused the action is paused before it is
        // queued.
        if ( IsPaused == true )
        {
            action.DoPause();
        }
        AddAction(action);

        return true;
    }
    /// <summary>
    /// Immovable squads fail before anything is stopped, so their current actions are untouched.
    /// </summary>
    public bool DoMove( Vector3 point, int squadCommandID, int commandID, FSquadAction.MoveTypes moveType )
    {
        if ( mSquad.Moveable == false )
        {
            return false;
        }
        if ( DoStop( false, commandID ) == false )
        {
            return false;
        }
        FSquadActionMove action = new FSquadActionMove();
        action.Initialize( mSquad );
        action.SquadCommandID = squadCommandID;
        action.CommandID = commandID;
        if ( action.Start(null, point, 0.0f, moveType) == false )
        {
            return false;
        }
        if ( IsPaused == true )
        {
            action.DoPause();
        }
        AddAction(action);

        return true;
    }
    /// <summary>
    /// Wandering is uncommanded (command ID -1), so it fails when a commanded or unstoppable action
    /// is running, or when the type's wander distance is below the epsilon.
    /// </summary>
    public bool DoAutoWander()
    {
        if ( mSquad.Moveable == false )
        {
            return false;
        }
        float wanderDist = mSquad.Type.WanderDistance;
        if ( wanderDist < FUtil.Epsilon )
        {
            return false;
        }
        if ( DoStop( false, -1 ) == false )
        {
            return false;
        }
        // A random offset within the wander distance is flattened to ground level and placed
        // around the squad's current position.
        Vector3 wanderPoint = FApp.World.Random.RangeVector3(-wanderDist, wanderDist);
        wanderPoint.y = 0.0f;
        wanderPoint += mSquad.Position;
        FPoint2 gridPoint = new FPoint2(wanderPoint);
        // The point is converted to a grid tile and moved to the nearest tile passable for this
        // squad type before the move starts.
        FPoint2 cleanWanderPoint = FApp.World.Terrain.FindClosestPassableTile(gridPoint, mSquad.Type);
        FSquadActionMove action = new FSquadActionMove();
        action.Initialize( mSquad );
        action.CommandID = -1;
        if ( action.Start(null, cleanWanderPoint.ToVector3(), 0.0f, FSquadAction.MoveTypes.Run) == false )
        {
            return false;
        }
        AddAction(action);

        return true;
    }
    /// <summary>
    /// Added without stopping anything, so it runs alongside other actions.
    /// </summary>
    public bool DoAutoGather(string lootTable, int frequency)
    {
        FSquadActionAutoGather action = new FSquadActionAutoGather();
        action.Initialize( mSquad );
        if ( action.Start(lootTable, frequency) == false )
        {
            return false;
        }
        AddAction(action);

        return true;
    }
    /// <summary>
    /// For build sites and control points the squad is first converted through World.UpgradeSquad
    /// into a construction type, and the train action is then attached to the squad that call
    /// returns, which may be a different squad with its own AI. Other squads train the upgrade on
    /// themselves.
    /// </summary>
    public bool DoUpgrade(FItemType newItemType, FPlayer player)
    {
        FSquad trainSquad = mSquad;

        // The civ name decides which table maps the target building to a construction type; when
        // no type comes back, the conversion is skipped and the upgrade trains on this squad.
        if (mSquad.IsType(FApp.ItemTypeManager.AbstractTypeIDs.SquadBuildSite) == true ||
            mSquad.IsType(FApp.ItemTypeManager.AbstractTypeIDs.SquadBuildSiteLoose) == true ||
            mSquad.IsType(FApp.ItemTypeManager.AbstractTypeIDs.SquadControlPoint) == true)
        {
            FItemType newIT = null;

            if (player.Civ.Name == "Corrupted")
            {
                GetCorruptedBuildingItemType(newItemType, player, out newIT);
            }
            else
            {
                GetRealmBuildingItemType(newItemType, player, out newIT);
            }

            if (newIT != null)
            {
                string reason = null;

                // A failed conversion aborts the whole upgrade; the reason text is not used here.
                bool success = FApp.World.UpgradeSquad(mSquad, newIT, player, true, true, false, false,out reason, out trainSquad);

                if (success == false)
                {
                    return false;
                }
            }
        }

        FSquadActionTrain action = new FSquadActionTrain();
        action.Initialize( trainSquad );

        if (action.StartUpgrade(newItemType, player) == false)
        {
            return false;
        }

        // Added through the train squad's AI, not necessarily this one, since the conversion above
        // can hand back another squad.
        trainSquad.AI.AddAction( action );

        return true;
    }

    /// <summary>
    /// A research is refused when queued trains are not allowed and a Train action exists, when an
    /// upgrade is running, or when the running research does not allow queueing behind it.
    /// </summary>
    public bool DoResearch(FResearch researchType)
    {
        if (researchType == null)
        {
            return false;
        }

        // Counts only top-level Train actions.
        if (mSquad.Type.AllowQueuedTrains == false && GetActionCountByType(FSquadAction.Types.Train) > 0)
        {
            return false;
        }

        if (IsUpgrading == true)
        {
            return false;
        }
        // Reads the first active research found by GetFirstActiveResearch; any research that
        // permits queues lets the new one be added.
        if (mSquad.AI.IsResearching == true)
        {
            FResearch curResearch = GetFirstActiveResearch();
            if (curResearch != null && curResearch.AllowQueues == false)
            {
                return false;
            }
        }

        FSquadActionTrain action = new FSquadActionTrain();
        action.Initialize(mSquad);
        if (action.Start(researchType) == false)
        {
            return false;
        }

        AddAction(action);

        return true;
    }
    /// <summary>
    /// Sums across top-level Train actions how many trains of this item type each one holds for
    /// this player; null inputs give 0.
    /// </summary>
    public int GetItemTrainingCount( FItemType it, FPlayer trainingPlayer )
    {
        if ( it == null || trainingPlayer == null )
        {
            return 0;
        }
        int count = 0;
        for ( int i = 0; i < mActions.Count; ++i )
        {
            if ( mActions[i].Type != FSquadAction.Types.Train )
            {
                continue;
            }
            FSquadActionTrain train = mActions[i] as FSquadActionTrain;
            if ( train == null )
            {
                continue;
            }
            count += train.GetNumberOfTrainsForTypeAndPlayer( it, trainingPlayer );
        }
        return count;
    }
    /// <summary>
    /// Wraps a single type in a one-element list for DoTrains.
    /// </summary>
    public bool DoTrain(FItemType trainType, FSquad heroSquad)
    {
        List<FItemType> tempTrainTypes = new List<FItemType>();
        tempTrainTypes.Add(trainType);

        return DoTrains(tempTrainTypes, heroSquad);
    }

    /// <summary>
    /// Refused when the squad type has no trains, when a Train action exists and queueing is off,
    /// or while research or an upgrade is running.
    /// </summary>
    public bool DoTrains(List<FItemType> trainTypes, FSquad heroSquad)
    {
        if ( mSquad.Type.HasTrains() == false )
        {
            return false;
        }
        if ( mSquad.Type.AllowQueuedTrains == false && GetActionCountByType(FSquadAction.Types.Train) > 0)
        {
            return false;
        }
        if ( IsResearching == true || IsUpgrading == true )
        {
            return false;
        }

        FSquadActionTrain action = new FSquadActionTrain();
        action.Initialize( mSquad );
        if ( action.Start( trainTypes, heroSquad ) == false )
        {
            return false;
        }

        AddAction( action );

        return true;
    }
    /// <summary>
    /// Hero trains refuse whenever any top-level Train action exists, regardless of
    /// AllowQueuedTrains, and they do not check for research or upgrades.
    /// </summary>
    public bool DoHeroTrain(FItemType trainType, FSquad heroSquad, bool instaTrain)
    {
        if ( GetActionCountByType(FSquadAction.Types.Train) > 0)
        {
            return false;
        }

        List<FItemType> tempTrainTypes = new List<FItemType>();
        tempTrainTypes.Add(trainType);

        FSquadActionTrain action = new FSquadActionTrain();
        // These flags are set before Initialize and Start; the cost is always skipped, and
        // instaTrain is passed through.
        action.InstaTrain = instaTrain;
        action.IgnoreCost = true;
        action.Initialize( mSquad );
        if ( action.Start( tempTrainTypes, heroSquad ) == false )
        {
            return false;
        }

        AddAction( action );
        return true;
    }

    /// <summary>
    /// Built on first use and then shared by every instance; maps building type names to a case
    /// number for the switch below, with several tower names sharing case 2.
    /// </summary>
    private static Dictionary<string, int> TrainSquadTypeNameTable_BuildingData;

    /// <summary>
    /// Maps the building being upgraded to a construction type for the corrupted civ; names not in
    /// the table and null names fall back to the generic build-site construction. The return value
    /// only says whether newIT is non-null, and DoUpgrade reads newIT directly.
    /// </summary>
    protected bool GetCorruptedBuildingItemType( FItemType newItemType, FPlayer player, out FItemType newIT )
    {
        string name = newItemType.Name;

        if ( name != null )
        {
            if ( TrainSquadTypeNameTable_BuildingData == null )
            {
                Dictionary<string, int> trainSquadTypeNames = new Dictionary<string, int>(8);
                trainSquadTypeNames.Add("SquadForge", 0);
                trainSquadTypeNames.Add("SquadCorruptedRange", 1);
                trainSquadTypeNames.Add("SquadCorruptedTower1", 2);
                trainSquadTypeNames.Add("SquadCorruptedTowerMagic", 2);
                trainSquadTypeNames.Add("SquadCorruptedFireTower", 2);
                trainSquadTypeNames.Add("SquadFarmSouls", 3);
                trainSquadTypeNames.Add("SquadSpire", 4);
                trainSquadTypeNames.Add("SquadFarmPower", 5);

                TrainSquadTypeNameTable_BuildingData = trainSquadTypeNames;
            }

            int trainSquadID;

            if (TrainSquadTypeNameTable_BuildingData.TryGetValue(name, out trainSquadID) == true)
            {
                switch (trainSquadID)
                {
                    case 0://"SquadForge":
                        newIT = player.GetItemType("CorruptedSquadControlPointConstruction", true);
                        return (newIT != null ? true : false);
                    case 1://"SquadCorruptedRange":
                        newIT = player.GetItemType("CorruptedSquadRangeSiteConstruction", true);
                        return (newIT != null ? true : false);
                    case 2://"SquadCorruptedTower1", "SquadCorruptedTowerMagic", "SquadCorruptedFireTower":
                        newIT = player.GetItemType("CorruptedSquadTowerSiteConstruction", true);
                        return (newIT != null ? true : false);
                    case 3://"SquadFarmSouls":
                        newIT = player.GetItemType("CorruptedSquadGraveyardSiteConstruction", true);
                        return (newIT != null ? true : false);
                    case 4://"SquadSpire":
                        newIT = player.GetItemType("CorruptedSquadControlPointConstruction", true);
                        return (newIT != null ? true : false);
                    case 5://"SquadFarmPower":
                        newIT = player.GetItemType("CorruptedSquadShrineSiteConstruction", true);
                        return (newIT != null ? true : false);
                }
            }
        }

        // Fallback for unmatched names; newIT can still be null if the player has no such type.
        newIT = player.GetItemType("SquadBuildSiteConstruction", true);

        return (newIT != null ? true : false);
    }

    /// <summary>
    /// Second lazily built table, used only by GetRealmBuildingItemType; shrine and sanctum share a
    /// case, as do the three tower names.
    /// </summary>
    private static Dictionary<string, int> TrainSquadTypeNameTable_BuildingData2;

    /// <summary>
    /// Same lookup-and-fallback scheme as the corrupted version, using realm construction types.
    /// </summary>
    protected bool GetRealmBuildingItemType(FItemType newItemType, FPlayer player, out FItemType newIT)
    {
        string name = newItemType.Name;

        if (name != null)
        {
            if (TrainSquadTypeNameTable_BuildingData2 == null)
            {
                Dictionary<string, int> trainSquadTypeNames = new Dictionary<string, int>(10);
                trainSquadTypeNames.Add("SquadBarracks", 0);
                trainSquadTypeNames.Add("SquadCastle", 1);
                trainSquadTypeNames.Add("SquadTower", 2);
                trainSquadTypeNames.Add("SquadCatapultTower", 2);
                trainSquadTypeNames.Add("SquadFreezeTower", 2);
                trainSquadTypeNames.Add("SquadFarmFood", 3);
                trainSquadTypeNames.Add("SquadFarmWood", 4);
                trainSquadTypeNames.Add("SquadFarmStone", 5);
                trainSquadTypeNames.Add("SquadShrine", 6);
                trainSquadTypeNames.Add("SquadSanctum", 6);

                TrainSquadTypeNameTable_BuildingData2 = trainSquadTypeNames;
            }

            int trainSquadID;

            if (TrainSquadTypeNameTable_BuildingData2.TryGetValue(name, out trainSquadID) == true)
            {
                switch (trainSquadID)
                {
                    case 0://"SquadBarracks":
                        newIT = player.GetItemType("RealmSquadBarracksSiteConstruction", true);
                        return (newIT != null ? true : false);
                    case 1://"SquadCastle":
                        newIT = player.GetItemType("RealmSquadControlPointConstruction", true);
                        return (newIT != null ? true : false);
                    case 2://"SquadTower", "SquadCatapultTower", "SquadFreezeTower":
                        newIT = player.GetItemType("RealmSquadTowerSiteConstruction", true);
                        return (newIT != null ? true : false);
                    case 3://"SquadFarmFood":
                        newIT = player.GetItemType("RealmSquadFarmSiteConstruction", true);
                        return (newIT != null ? true : false);
                    case 4://"SquadFarmWood":
                        newIT = player.GetItemType("RealmSquadSawMillSiteConstruction", true);
                        return (newIT != null ? true : false);
                    case 5://"SquadFarmStone":
                        newIT = player.GetItemType("RealmSquadQuarrySiteConstruction", true);
                        return (newIT != null ? true : false);
                    case 6://"SquadShrine", "SquadSanctum":
                        newIT = player.GetItemType("RealmSquadShrineSiteConstruction", true);
                        return (newIT != null ? true : false);
                }
            }
        }

        newIT = player.GetItemType("SquadBuildSiteConstruction", true);

        return (newIT != null ? true : false);
    }

    /// <summary>
    /// Like IsResearching, this only inspects the first Train action GetActionByType finds, so it
    /// returns null when that action is not researching.
    /// </summary>
    public FResearch GetFirstActiveResearch()
    {
        for ( int i = 0; i < mActions.Count; ++i )
        {
            FSquadActionTrain trainingAction = GetActionByType( FSquadAction.Types.Train, 0, true ) as FSquadActionTrain;
            if ( trainingAction != null && trainingAction.IsResearching == true )
            {
                return trainingAction.ResearchType;
            }
        }
        return null;
    }
    /// <summary>
    /// Finds a non-allied, living target within line of sight and inside the leash and starts an
    /// automatic attack on it. Filter order matters little for the result, but every filter must
    /// run before the count check.
    /// </summary>
    public bool DoSearchAutoAttack()
    {
        if ( mSquad.AutoAttackEnabled == false )
        {
            return false;
        }
        if ( FApp.World == null )
        {
            return false;
        }
        mSearchSquads.Clear();
        FApp.World.GetMapSquads("AutoAttackable", mSearchSquads);
        FilterSquadsByAlliance(mSearchSquads, false);
        FilterSquadsByAlive(mSearchSquads);
        FilterSquadsByDistance(mSearchSquads, mSquad.Type.LOS, true);
        // Immovable squads cannot close distance, so targets inside their attack tool's minimum
        // range are removed.
        if ( mSquad.Type.Moveable == false )
        {
            FilterSquadsByMinimumRange(mSearchSquads);
        }
        FilterSquadsByLeash(mSearchSquads);
        if ( mSearchSquads.Count <= 0 )
        {
            return false;
        }
        FSquad pick = null;
        // The last attacked squad wins if it is still a valid candidate; the stored ID is reset
        // either way, so this preference lasts one search.
        if ( mSquad.LastAttackedSquadID != -1 )
        {
            for ( int i = 0; i < mSearchSquads.Count; ++i )
            {
                if ( mSearchSquads[i].ID == mSquad.LastAttackedSquadID )
                {
                    pick = mSearchSquads[i];
                    break;
                }
            }
            mSquad.LastAttackedSquadID = -1;
        }
        if ( pick == null )
        {
            // if any of the squads are guarding this one, just guard them
            if ( mSquad.Workers.Count > 0 )
            {
                // If any candidate is among this squad's workers, the list is cut down to those
                // workers only, so they are chosen over other enemies.
                bool hasGuardSquads = false;
                for ( int i = 0; i < mSearchSquads.Count; ++i )
                {
                    if ( mSquad.Workers.Contains(mSearchSquads[i]) == true )
                    {
                        hasGuardSquads = true;
                        break;
                    }
                }
                if ( hasGuardSquads == true )
                {
                    for ( int i = 0; i < mSearchSquads.Count; ++i )
                    {
                        if ( mSquad.Workers.Contains(mSearchSquads[i]) == false )
                        {
                            mSearchSquads.RemoveAt(i);
                            --i;
                        }
                    }
                }
            }

            // Falls back to the nearest remaining candidate.
            pick = FindSquadByDistance( mSearchSquads, true );
        }
        if ( pick != null )
        {
            // Uses command ID -1 and auto-attack, so the attack goes through the unforced stop and
            // fails if a commanded action is running.
            if ( DoWork(pick, -1, -1, string.Empty, true) == true )
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Looks for a unit target first and only then a building target; the chosen squad is healed
    /// instantly through DoHealUnits, not through an action.
    /// </summary>
    public bool DoAutoHeal()
    {
        if ( FApp.World == null )
        {
            return false;
        }
        FSquad pick = null;
        FPowerEntry healPower = null;
        bool healTargetFound = false;
        healTargetFound = PickBestHealTarget( "AutoHealable", out pick, out healPower );
        if ( healTargetFound == false )
        {
            // The second search clears the shared scratch list, so only the out values of the
            // first call are kept.
            healTargetFound = PickBestHealTarget( "AutoHealableBuilding", out pick, out healPower );
        }
        // Cleared before the attempt so a failed heal removes the preference for the last healed
        // squad.
        mSquad.LastHealedSquadID = -1;
        if ( healTargetFound == true && pick != null && healPower != null )
        {
            FItemType healToolType = healPower.GetToolType(mSquad.Player);
            if ( healToolType == null )
            {
                return false;
            }
            mSquad.LastHealedSquadID = pick.ID;

            // Use multipliers so the heal amount is based on number of heal casters
            float healMult = 0;
            // Counts healer units in the squad. Example: 3 units of which 2 have a heal power give
            // 2; with none, the Max below raises it to 1.
            for (int i = 0; i < mSquad.Units.Count; ++i)
            {
                FUnit healerUnit = mSquad.Units[i].Unit;
                if (healerUnit.Type.HasHealPower())
                {
                    healMult++;
                }
            }
            healMult = Mathf.Max(healMult, 1.0f);
            if ( pick.DoHealUnits( healToolType, healMult ) == true )
            {
                for ( int i = 0; i < mSquad.Units.Count; ++i )
                {
                    FUnit healerUnit = mSquad.Units[i].Unit;
                    if ( healerUnit.Type.HasHealPower() == true )
                    {
                        healerUnit.AI.DoPlayAnim( 1.0f, "Heal", false, 1.0f, -1, -1 );
                        healerUnit.FacePosition(pick.Position);
                    }
                }
                // The heal timer is set from the tool's attack delay only after a successful heal.
                mSquad.HealTimer = healToolType.AttackDelay;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Candidates are living allies within line of sight and inside the leash, found under the
    /// given search tag. The last healed squad is preferred if still healable, then the
    /// workers-only narrowing, then the nearest healable squad.
    /// </summary>
    public bool PickBestHealTarget( string searchTag, out FSquad targetSquad, out FPowerEntry healPower )
    {
        targetSquad = null;
        healPower = null;
        mSearchSquads.Clear();
        FApp.World.GetMapSquads(searchTag, mSearchSquads);
        FilterSquadsByAlliance(mSearchSquads, true);
        FilterSquadsByAlive(mSearchSquads);
        FilterSquadsByDistance(mSearchSquads, mSquad.Type.LOS, true);
        FilterSquadsByLeash(mSearchSquads);
        if ( mSearchSquads.Count <= 0 )
        {
            return false;
        }

        // last healed squad has preference
        if ( mSquad.LastHealedSquadID != -1 )
        {
            // CanHealSquad fills healPower in every iteration, so when no preferred match is found
            // healPower may hold a value from a rejected squad; it is overwritten by
            // FindHealableSquadByDistance below before returning.
            for ( int i = 0; i < mSearchSquads.Count; ++i )
            {
                if ( mSearchSquads[i].ID == mSquad.LastHealedSquadID && mSquad.CanHealSquad(mSearchSquads[i], out healPower) == true && healPower != null )
                {
                    targetSquad = mSearchSquads[i];
                    return true;
                }
            }
        }
        // if any of the squads are guarding this one, just guard them
        if ( mSquad.Workers.Count > 0 )
        {
            bool hasGuardSquads = false;
            for ( int i = 0; i < mSearchSquads.Count; ++i )
            {
                if ( mSquad.Workers.Contains(mSearchSquads[i]) == true )
                {
                    hasGuardSquads = true;
                    break;
                }
            }
            if ( hasGuardSquads == true )
            {
                for ( int i = 0; i < mSearchSquads.Count; ++i )
                {
                    if ( mSquad.Workers.Contains(mSearchSquads[i]) == false )
                    {
                        mSearchSquads.RemoveAt(i);
                        --i;
                    }
                }
            }
        }

        // Succeeds only when both a target and its heal power were found.
        targetSquad = FindHealableSquadByDistance( mSearchSquads, true, out healPower );

        return ( targetSquad != null && healPower != null ) ? true : false;
    }
    /// <summary>
    /// Builds the candidate list from an override type when given, otherwise from the distinct
    /// collect target types of the squad's units, with "Cache" and "Collectable" as a fallback when
    /// no unit has one. Candidates then need to be alive, not enemy, in line of sight and within
    /// leash plus collect range.
    /// </summary>
    public FSquad FindCollectTarget( FItemType overrideTargetType )
    {
        if ( FApp.World == null )
        {
            return null;
        }
        mSearchSquads.Clear();

        if ( overrideTargetType != null )
        {
            if ( overrideTargetType.IsType(FApp.ItemTypeManager.AbstractTypeIDs.Cache) )
            {
                FApp.World.GetMapSquads(mSquad.Player.Civ.CacheType, mSearchSquads);
            }
            else if ( FUtil.Valid(overrideTargetType.ResourceSiteType) == true )
            {
                FApp.World.GetMapSquads(overrideTargetType.ResourceSiteType, mSearchSquads);
            }
            else
            {
                FApp.World.GetMapSquads(overrideTargetType.Name, mSearchSquads);
            }
        }
        else
        {
            // Tracks tag names already searched so two units with the same collect target do not
            // add the same squads twice.
            List<string> addedSquadTypes = new List<string>();
            for ( int i = 0; i < mSquad.Units.Count; ++i )
            {
                FPowerEntry collectPower = mSquad.Units[i].Unit.Type.HasPower( FPowerEntry.Actions.Collect, null );
                if ( collectPower != null && FUtil.Valid(collectPower.TargetType) == true )
                {
                    bool exists = false;
                    for ( int j = 0; j < addedSquadTypes.Count; ++j )
                    {
                        if ( addedSquadTypes[j] == collectPower.TargetType )
                        {
                            exists = true;
                            break;
                        }
                    }
                    if ( exists == false )
                    {
                        FApp.World.GetMapSquads(collectPower.TargetType, mSearchSquads);
                        addedSquadTypes.Add(collectPower.TargetType);
                    }
                }
            }
            // No unit has a usable collect power, so generic cache and collectable squads are used
            // instead.
            if ( addedSquadTypes.Count == 0 )
            {
                FApp.World.GetMapSquads("Cache", mSearchSquads);
                FApp.World.GetMapSquads("Collectable", mSearchSquads);
            }
        }

        // Targets already being worked by others are removed later in
        // FindCollectableSquadByDistance, not here.
        FilterSquadsByAlive(mSearchSquads);
        FilterSquadsByEnemyAlliance(mSearchSquads, false);
        FilterSquadsByDistance(mSearchSquads, mSquad.Type.LOS, true);
        FilterSquadsByLeash( mSearchSquads, "Collect" );
        if ( mSearchSquads.Count <= 0 )
        {
            return null;
        }

        return FindCollectableSquadByDistance( mSearchSquads, true );
    }
    /// <summary>
    /// Gated on the auto-attack flag like DoSearchAutoAttack; the collect gets a fresh command ID
    /// from the world, so the resulting action counts as commanded for stop checks.
    /// </summary>
    public bool DoAutoCollect()
    {
        if ( mSquad.AutoAttackEnabled == false )
        {
            return false;
        }
        FSquad collectSquad = FindCollectTarget(mSquad.CollectTargetType);

        if ( collectSquad != null )
        {
            int tempResource = -1;

            // The resource ID output is not needed here and is discarded.
            return DoCollect(collectSquad, -1, FApp.World.GetNextCommandID(), out tempResource);
        }

        return false;
    }
    /// <summary>
    /// Both collect queries read the first Collect action found, child actions included.
    /// </summary>
    public FItemType GetCollectingItemType()
    {
        FSquadActionCollect collectAction = GetActionByType( FSquadAction.Types.Collect, 0, true) as FSquadActionCollect;
        if ( collectAction == null )
        {
            return null;
        }

        return collectAction.CollectTargetType;
    }
    public int GetCollectingResourceID()
    {
        FSquadActionCollect collectAction = GetActionByType(FSquadAction.Types.Collect, 0, true) as FSquadActionCollect;
        if ( collectAction == null )
        {
            return -1;
        }

        return collectAction.ResourceID;
    }
    /// <summary>
    /// Returns the nearest living herd destination within a fixed radius of 7.5, or null if none.
    /// </summary>
    public FSquad FindHerdTarget()
    {
        if ( FApp.World == null )
        {
            return null;
        }
        mSearchSquads.Clear();
        FApp.World.GetMapSquads("HerdDestination", mSearchSquads);
        FilterSquadsByAlive(mSearchSquads);
        FilterSquadsByDistance( mSearchSquads, 7.5f);
        if ( mSearchSquads.Count <= 0 )
        {
            return null;
        }

        FSquad pick = FindSquadByDistance( mSearchSquads, true );
        if ( pick != null )
        {
            return pick;
        }

        return null;
    }
    /// <summary>
    /// Lets an idle squad react to a squad working on it: if it can attack with auto-attack
    /// enabled, the worker is within both leash distance plus range and line of sight, and is
    /// attackable, the squad attacks it after a forced stop. Busy squads ignore it.
    /// </summary>
    public void NotifyWorker( FSquad workerSquad )
    {
        if ( workerSquad == null )
        {
            return;
        }

        if ( IsIdle == false )
        {
            return;
        }

        if ( mSquad.CanAttack() == true && mSquad.AutoAttackEnabled == true )
        {
            float dist = mSquad.DistanceToSquad(workerSquad);
            float range = mSquad.CalculateRangeForTarget(workerSquad);
            // Two limits must hold. Example: leash 10, range 2, LOS 15: a worker at 13 is rejected
            // by the leash test, one at 11 passes both.
            if ( dist > (mSquad.Type.LeashDistance + range) || dist > mSquad.Type.LOS )
            {
                return;
            }
            if ( workerSquad.IsAttackableType() == false )
            {
                return;
            }
            DoStop( true, -1 );
            DoWork( workerSquad, -1, -1, string.Empty, true);

            return;
        }
    }
    /// <summary>
    /// Decides whether a squad hit by another squad fights back, keeps doing what it does, or runs
    /// away, and always tells the owning player through NotifyDamageTaken; its last argument is
    /// true only when a counterattack was started.
    /// </summary>
    public void DamageTaken( FSquad attackingSquad )
    {
        if ( mSquad == null || mSquad.Player == null )
        {
            return;
        }
        if ( attackingSquad == null )
        {
            return;
        }
        FSquadAction controlAction = GetControlAction();

        // The damage time is recorded before any decision, even when the squad later ignores the
        // hit.
        LastDamageTime = FApp.World.GameTime;
        if ( IsIdle == false )
        {
            // walking/attacking action in progress already
            if ( mSquad.Player.IsHuman == true )
            {
                // squad has an action, player is human, notify them
                mSquad.Player.NotifyDamageTaken( mSquad, attackingSquad, false );
                return;
            }
            else
            {
                // For computer players a busy squad keeps its action when a commanded non-work
                // action runs, when a commanded work action targets a non-building, when an
                // uncommanded action already targets the attacker, or when the action forbids a
                // damage response. Any other case falls through to the counterattack check.
                if ( controlAction != null )
                {
                    if ( controlAction.CommandID >= 0 )
                    {
                        if ( controlAction.Type != FSquadAction.Types.Work )
                        {
                            // player has commanded the squad, ignore it getting attacked
                            mSquad.Player.NotifyDamageTaken( mSquad, attackingSquad, false );
                            return;
                        }
                        else if ( controlAction.TargetSquad != null && controlAction.TargetSquad.IsType(FApp.ItemTypeManager.AbstractTypeIDs.Building) == false )
                        {
                            // squad is working on something that has a command associated with it
                            mSquad.Player.NotifyDamageTaken( mSquad, attackingSquad, false );
                            return;
                        }
                    }
                    else
                    {
                        if ( controlAction.TargetSquad == attackingSquad )
                        {
                            // already targeting the attacker
                            mSquad.Player.NotifyDamageTaken( mSquad, attackingSquad, false );
                            return;
                        }
                        else if ( controlAction.PreventsDamageResponse == true )
                        {
                            mSquad.Player.NotifyDamageTaken( mSquad, attackingSquad, false );
                            return;
                        }
                    }
                }
            }
        }
        // Counterattacks only enemies or neutrals, and only with auto-attack enabled.
        if ( mSquad.CanAttack() == true )
        {
            if ( mSquad.Player.IsEnemy(attackingSquad.Player.ID) == true ||
                 mSquad.Player.IsNeutral(attackingSquad.Player.ID) == true )
            {
                if ( mSquad.AutoAttackEnabled == true )
                {
                    float dist = mSquad.DistanceToSquad(attackingSquad);
                    float range = mSquad.CalculateRangeForTarget(attackingSquad);
                    // Unlike NotifyWorker there is no line-of-sight check here, only leash
                    // distance plus range.
                    if ( dist > (mSquad.Type.LeashDistance + range) )
                    {
                        mSquad.Player.NotifyDamageTaken( mSquad, attackingSquad, false );
                        return;
                    }
                    if ( attackingSquad.IsAttackableType() == false )
                    {
                        mSquad.Player.NotifyDamageTaken( mSquad, attackingSquad, false );
                        return;
                    }
                    DoStop( true, -1 );
                    DoWork( attackingSquad, -1, -1, string.Empty, true );
                    // The forced stop and DoWork run before the notification, which reports that a
                    // response was started.
                    mSquad.Player.NotifyDamageTaken( mSquad, attackingSquad, true );
                    return;
                }
            }
        }
        // Reached when the squad cannot or will not fight back; wandering squads then flee.
        mSquad.Player.NotifyDamageTaken( mSquad, attackingSquad, false );
        if ( mSquad.CanWander() == true )
        {
            // Flees 10 units directly away from the attacker on flat ground. Example: squad at
            // origin, attacker at (3, 2, 4): the flattened direction (-3, 0, -4) normalizes to
            // (-0.6, 0, -0.8), giving the point (-6, 0, -8).
            Vector3 wanderPoint = mSquad.Position - attackingSquad.Position;
            wanderPoint.y = 0.0f;
            wanderPoint.Normalize();
            wanderPoint *= 10.0f;
            wanderPoint += mSquad.Position;
            DoStop( true, -1 );
            DoMove( wanderPoint, -1, 0, FSquadAction.MoveTypes.Run );
            return;
        }
    }
    /// <summary>
    /// Like DoAutoBird, starts a background action without stopping anything.
    /// </summary>
    public bool DoAutoFarm()
    {
        FSquadActionFarm action = new FSquadActionFarm();
        action.Initialize( mSquad );
        if ( action.Start() == false )
        {
            return false;
        }
        AddAction(action);

        return true;
    }
    public bool DoAutoBird()
    {
        FSquadActionBird action = new FSquadActionBird();
        action.Initialize( mSquad );
        if ( action.Start() == false )
        {
            return false;
        }
        AddAction(action);

        return true;
    }
    /// <summary>
    /// Computes a target point a fixed charge distance along the flattened direction and starts a
    /// charge toward it with the given unit power.
    /// </summary>
    public bool DoCharge( Vector3 direction, int commandID, string unitPowerName )
    {
        if ( mSquad.Moveable == false )
        {
            return false;
        }
        if ( DoStop( false, commandID ) == false )
        {
            return false;
        }

        // Example: direction (3, 5, 4) flattens to (3, 0, 4), normalizes to (0.6, 0, 0.8) and
        // scales to (0.6d, 0, 0.8d) for charge distance d, which is added to the squad's position.
        // A zero direction stays zero, so the point is the current position.
        Vector3 chargePoint = mSquad.Position;
        Vector3 chargeDirection = direction;
        chargeDirection.y = 0.0f;
        chargeDirection.Normalize();
        float chargeDistance = FSquadActionCharge.cChargeDistance;
        chargeDirection.Scale(new Vector3(chargeDistance,0.0f,chargeDistance));
        chargePoint += chargeDirection;

        FSquadActionCharge action = new FSquadActionCharge();
        action.Initialize( mSquad );
        action.CommandID = commandID;
        if ( action.Start(null, chargePoint, unitPowerName) == false )
        {
            return false;
        }
        AddAction(action);
        return true;
    }
    /// <summary>
    /// The stop is forced, so a stun interrupts even commanded or unstoppable actions; only
    /// immovable squads are exempt.
    /// </summary>
    public bool DoStun( float duration, bool knockback, Vector3 knockbackDir, int commandID )
    {
        if ( mSquad.Moveable == false )
        {
            return false;
        }
        if ( DoStop( true, commandID ) == false )
        {
            return false;
        }
        FSquadActionStun action = new FSquadActionStun();
        action.Initialize( mSquad );
        action.CommandID = commandID;
        if ( action.Start(duration, knockback, knockbackDir) == false )
        {
            return false;
        }
        AddAction(action);

        return true;
    }
    /// <summary>
    /// No action is added; after a forced stop the units themselves are rooted for the duration.
    /// </summary>
    public bool DoRoot(float duration, int commandID)
    {
        if (DoStop(true, commandID) == false)
        {
            return false;
        }

        mSquad.DoRootUnits(duration, commandID);

        return true;
    }
    /// <summary>
    /// Shields are added alongside whatever runs, without stopping anything; squadActionID is not
    /// used.
    /// </summary>
    public bool DoShield( int commandID, int squadActionID, string powerName)
    {
        FSquadActionShield action = new FSquadActionShield();
        action.Initialize( mSquad, powerName );
        action.CommandID = commandID;
        if ( action.Start() == false )
        {
            return false;
        }
        AddAction(action);

        return true;
    }
    /// <summary>
    /// Uses the unforced stop, so the animation does not start while a commanded action blocks the
    /// request.
    /// </summary>
    public bool DoPlayAnim( float duration, string animName, int squadCommandID, int commandID, bool holdOrLoopAtEnd = false )
    {
        if ( DoStop( false, commandID ) == false )
        {
            return false;
        }
        FSquadActionPlayAnim action = new FSquadActionPlayAnim();
        action.Initialize( mSquad );
        action.SquadCommandID = squadCommandID;
        action.CommandID = commandID;
        if ( action.Start(duration, animName, holdOrLoopAtEnd) == false )
        {
            return false;
        }
        AddAction(action);

        return true;
    }
    /// <summary>
    /// Sums the items queued in every top-level Train action except the one with the given ID, so a
    /// train action can count the others.
    /// </summary>
    public int GetNumberTrainingItems( int ignoreActionID )
    {
        int count = 0;
        for ( int i = 0; i < mActions.Count; ++i )
        {
            FSquadActionTrain curAction = mActions[i] as FSquadActionTrain;
            if ( curAction == null || curAction.ID == ignoreActionID )
            {
                continue;
            }

            count += curAction.NumberTrainItems;
        }
        return count;
    }
    /// <summary>
    /// Stun tools are allowed only on stunnable targets, and squad power tools never on buildings;
    /// null inputs fail.
    /// </summary>
    public bool CanDoAttack(FSquad targetSquad, FItemType primaryItem)
    {
        if ( targetSquad == null )
        {
            return false;
        }
        if ( primaryItem == null )
        {
            return false;
        }
        if ( primaryItem.DoesStun == true && targetSquad.IsType(FApp.ItemTypeManager.AbstractTypeIDs.Stunnable) == false )
        {
            return false;
        }
        if ( primaryItem.SquadPowerTool == true && targetSquad.IsType(FApp.ItemTypeManager.AbstractTypeIDs.Building) == true )
        {
            return false;
        }

        return true;
    }
    /// <summary>
    /// Compares elapsed game time with the randomized cooldown. Example: game time 100, last use
    /// 90, next timer 12: 10 &lt; 12, so the power is not yet usable.
    /// </summary>
    public bool CanUseSquadPower()
    {
        if ( FApp.World == null )
        {
            return false;
        }
        float timeSinceLastSquadPower = FApp.World.GameTime - LastSquadPowerTime;
        if ( timeSinceLastSquadPower < NextSquadPowerTimer )
        {
            return false;
        }

        return true;
    }
    /// <summary>
    /// Records the use time and sets the next wait to the tool's cooldown times a random factor
    /// between 1.1 and 1.3. Example: cooldown 10 gives a wait between 11 and 13.
    /// </summary>
    public void TrackSquadPowerUse(FPowerEntry p)
    {
        if ( FApp.World == null )
        {
            return;
        }
        if ( p == null )
        {
            return;
        }
        FItemType powerItemType = p.GetToolType(mSquad.Player);
        LastSquadPowerTime = FApp.World.GameTime;
        NextSquadPowerTimer = powerItemType.Cooldown * FApp.World.Random.RangeFloat( 1.1f, 1.3f );
    }
    /// <summary>
    /// Only the control action is retargeted; other actions aimed at the old target keep it.
    /// </summary>
    public void ReplaceTarget( FSquad oldTarget, FSquad newTarget )
    {
        if ( oldTarget == null || newTarget == null )
        {
            return;
        }
        FSquadAction controlAction = GetControlAction();
        if ( controlAction != null && controlAction.TargetSquad == oldTarget )
        {
            controlAction.ChangeTarget( newTarget );
        }
    }
    /// <summary>
    /// Pauses every action and every unit's AI; actions started later through DoWork, DoCollect or
    /// DoMove read the flag and pause themselves.
    /// </summary>
    public void DoPause()
    {
        mPaused = true;
        for ( int i = 0; i < mActions.Count; ++i )
        {
            mActions[i].DoPause();
        }
        for ( int i = 0; i < mSquad.Units.Count; ++i )
        {
            mSquad.Units[i].Unit.AI.DoPause();
        }
    }
    /// <summary>
    /// Reverses DoPause for all current actions and units.
    /// </summary>
    public void DoUnpause()
    {
        mPaused = false;
        for ( int i = 0; i < mActions.Count; ++i )
        {
            mActions[i].DoUnpause();
        }
        for ( int i = 0; i < mSquad.Units.Count; ++i )
        {
            mSquad.Units[i].Unit.AI.DoUnpause();
        }
    }
}
