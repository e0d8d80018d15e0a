/*
 * The action works in two states: Move drives a child FSquadActionMove to the power's range, and
 * Work orders units on the target every update. SetState releases any child move before it
 * switches, and it goes straight to Work when the squad is already in range or cannot move. The
 * squad sits in the target's Workers list from Start or ChangeTarget until Release or the next
 * ChangeTarget, which keep that list in step. In Work it marks the target as last attacked and
 * notifies it once; a target that goes far out of reach sends it back to Move.
 */
using UnityEngine;

/// <summary>
/// Uses a power of the squad's units (an attack by default) on a target squad: moves within the
/// power's range of it, then sets each unit on the nearest living unit of the target. Ends when
/// the target is dead, or fails when it cannot be reached.
/// </summary>
public class FSquadActionWork : FSquadAction
{
    public enum States
    {
        None,
        Move,
        Work
    }

    protected States mState = States.None;
    protected FSquad mTarget;
    protected MoveTypes mMoveType;
    protected string mPowerName;
    protected float mRange;
    protected FSquadActionMove mMoveAction;
    /// <summary>
    /// Set once and never cleared, ChangeTarget included.
    /// </summary>
    protected bool mTargetNotified;

    public States State { get { return mState; } }
    public bool AutoAttack { get; set; }
    public override FSquad TargetSquad { get { return mTarget; } }
    /// <summary>
    /// Falls back to the base position with no target.
    /// </summary>
    public override Vector3 TargetPosition { get { return mTarget != null ? mTarget.Position : base.TargetPosition; } }
    public override bool QuickIdleAfterFinish { get { return true; } }

    public FSquadActionWork() : base(FSquadAction.Types.Work) { }

    public bool Start(FSquad target, MoveTypes moveType, string powerName)
    {
        // A squad cannot target itself.
        if (base.Start() == false || target == null || target == mSquad || !target.Alive)
        {
            return false;
        }
        mPowerName = FUtil.Valid(powerName) ? powerName : FPowerEntry.Actions.Attack.ToString();
        // Fails when the squad has no primary tool for the power against this target.
        if (mSquad.GetPrimaryTool(target, mPowerName) == null)
        {
            return false;
        }
        mTarget = target;
        mMoveType = moveType;
        // The range comes from the squad for this target and power, and is worked out again on
        // ChangeTarget.
        mRange = mSquad.CalculateRangeForTarget(target, mPowerName);
        mTarget.Workers.Add(mSquad);
        mActive = true;
        SetState(States.Move);
        return true;
    }

    public override FSquadAction HasAction(FSquadAction.Types t, bool countChild = true)
    {
        // Only the child move is reported, and only while it exists.
        if (countChild && mMoveAction != null && mMoveAction.Type == t)
        {
            return mMoveAction;
        }
        return null;
    }

    public override void ChangeTarget(FSquad newTarget)
    {
        // A null or unchanged target leaves the action as it is.
        if (newTarget == null || newTarget == mTarget)
        {
            return;
        }
        mTarget.Workers.Remove(mSquad);
        mTarget = newTarget;
        mTarget.Workers.Add(mSquad);
        mRange = mSquad.CalculateRangeForTarget(mTarget, mPowerName);
        // The squad re-enters Move for the new target, skipping the move if already in range.
        SetState(States.Move);
    }

    protected void SetState(States newState)
    {
        // Any child move is released first, so each return to Move starts a fresh path.
        ReleaseMove();
        mState = newState;
        if (newState == States.Move)
        {
            // In range or unable to move, the squad goes straight to Work with no child move.
            if (mSquad.DistanceToSquad(mTarget) <= mRange || !mSquad.Moveable)
            {
                mState = States.Work;
                return;
            }
            mMoveAction = new FSquadActionMove();
            mMoveAction.Initialize(mSquad);
            mMoveAction.CommandID = mCommandID;
            if (!mMoveAction.Start(mTarget, mTarget.Position, mRange, mMoveType))
            {
                mMoveAction = null;
                // Unlike a collect, a move that cannot start fails the whole action.
                mResult = Results.Failure;
            }
        }
    }

    protected void ReleaseMove()
    {
        if (mMoveAction != null)
        {
            mMoveAction.Release();
            mMoveAction = null;
        }
    }

    public override void Update(float deltaTime)
    {
        if (!mActive || mPaused || IsComplete)
        {
            return;
        }
        // A dead or dying target counts as success and clears the squad's last attacked ID.
        if (!mTarget.Alive || mTarget.Dying)
        {
            mSquad.LastAttackedSquadID = -1;
            mResult = Results.Success;
            return;
        }
        switch (mState)
        {
            case States.Move:
                {
                    mMoveAction.Update(deltaTime);
                    // Failure is checked before completion, so a failed move fails the work.
                    if (mMoveAction.IsFailed)
                    {
                        mResult = Results.Failure;
                    }
                    else if (mMoveAction.IsComplete || mSquad.DistanceToSquad(mTarget) <= mRange)
                    {
                        SetState(States.Work);
                    }
                    break;
                }
            case States.Work:
                {
                    // A target that has moved well out of reach is followed again.
                    if (mSquad.Moveable && mSquad.DistanceToSquad(mTarget) > mRange * 2f + FTerrain.cTerrainTileSize.x)
                    {
                        SetState(States.Move);
                        break;
                    }
                    // Renewed on every update in Work.
                    mSquad.LastAttackedSquadID = mTarget.ID;
                    if (!mTargetNotified)
                    {
                        // The target is told once the work begins, so an idle one can answer it.
                        mTargetNotified = true;
                        mTarget.AI.NotifyWorker(mSquad);
                    }
                    // Runs every update; units already busy on the target are skipped.
                    OrderUnits();
                    break;
                }
        }
    }

    /// <summary>
    /// Sets every unit that is not already at work on a living unit of the target on the nearest one.
    /// </summary>
    protected void OrderUnits()
    {
        FActionParams actionParams = new FActionParams(mPowerName);
        FUnitAction.MoveTypes unitMoveType = ConvertSquadMoveTypeToUnitMoveType(mMoveType);
        for (int i = 0; i < mSquad.Units.Count; ++i)
        {
            FUnit unit = mSquad.Units[i].Unit;
            if (!unit.Alive || unit.Dying)
            {
                continue;
            }
            FUnitActionWork current = unit.AI.GetControlAction() as FUnitActionWork;
            // Only a work action of this squad action aimed at a unit of the current target
            // counts, so units still on an old target are sent to the new one.
            if (current != null && current.SquadActionID == mID && current.Target != null && current.Target.Squad == mTarget)
            {
                continue;
            }
            FUnit targetUnit = FindNearestUnit(unit.Position);
            // With no living unit in the target, the unit gets no order.
            if (targetUnit != null)
            {
                unit.AI.DoAttack(targetUnit, mCommandID, true, mID, unitMoveType, actionParams, false);
            }
        }
    }

    protected FUnit FindNearestUnit(Vector3 from)
    {
        FUnit nearest = null;
        // The 0 is never compared until nearest is set.
        float nearestDistance = 0f;
        for (int i = 0; i < mTarget.Units.Count; ++i)
        {
            FUnit unit = mTarget.Units[i].Unit;
            if (!unit.Alive || unit.Dying)
            {
                continue;
            }
            // Distance is taken in 3D, height included.
            float distance = (unit.Position - from).magnitude;
            if (nearest == null || distance < nearestDistance)
            {
                nearest = unit;
                nearestDistance = distance;
            }
        }
        return nearest;
    }

    public override void Release()
    {
        ReleaseMove();
        if (mTarget != null)
        {
            // Keeps the target's Workers list from holding a squad that no longer works on it.
            mTarget.Workers.Remove(mSquad);
        }
        for (int i = 0; i < mSquad.Units.Count; ++i)
        {
            FUnitAction action = mSquad.Units[i].Unit.AI.GetControlAction();
            // Only stoppable control actions started by this squad action are stopped.
            if (action != null && action.SquadActionID == mID && action.Stoppable)
            {
                mSquad.Units[i].Unit.AI.DoStop(true, -1, false);
            }
        }
    }
}
