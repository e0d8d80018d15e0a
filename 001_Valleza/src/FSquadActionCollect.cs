/*
 * A collect runs in two states: Move drives a child FSquadActionMove to the target, and Collect
 * counts a timer down and then delivers the loot once. Start checks the target, stores its
 * resource ID, takes the timer from the primary collect tool's AttackDelay and marks the squad's
 * CollectTargetType before the move begins. Unit actions started here carry this action's ID, and
 * Release uses that ID to stop only those units still working for it.
 */
using UnityEngine;

/// <summary>
/// Sends the squad to a cache or resource site, collects there for the collect tool's delay, and
/// brings its loot to the squad's player; a cache is used up by it. Ends when the loot is in.
/// </summary>
public class FSquadActionCollect : FSquadAction
{
    public enum States
    {
        None,
        Move,
        Collect
    }

    /// <summary>
    /// Move until in reach, then Collect until the timer runs out.
    /// </summary>
    protected States mState = States.None;
    protected FSquad mTarget;
    protected float mRange;
    protected MoveTypes mMoveType;
    protected float mCollectTimer;
    protected FSquadActionMove mMoveAction;

    /// <summary>
    /// Null while there is no target.
    /// </summary>
    public FItemType CollectTargetType { get { return mTarget != null ? mTarget.Type : null; } }
    /// <summary>
    /// The resource the target holds, -1 when it names none.
    /// </summary>
    public int ResourceID { get; protected set; }
    public override FSquad TargetSquad { get { return mTarget; } }
    public override bool QuickIdleAfterFinish { get { return true; } }

    public FSquadActionCollect() : base(FSquadAction.Types.Collect) { }

    public bool Start(FSquad target, float range, MoveTypes moveType)
    {
        if (base.Start() == false || target == null || !target.Alive || !mSquad.CanCollect(target.Type))
        {
            return false;
        }
        mTarget = target;
        mRange = range;
        mMoveType = moveType;
        // The ID stays -1 when the target type names no valid resource.
        ResourceID = FUtil.Valid(target.Type.ResourceType) ? FApp.ResourceManager.GetID(target.Type.ResourceType) : -1;
        FItemType tool = mSquad.GetPrimaryTool(target, FPowerEntry.Actions.Collect.ToString());
        // With no collect tool the timer is 0, so the loot comes on the first update spent
        // collecting.
        mCollectTimer = tool != null ? tool.AttackDelay : 0f;
        mSquad.CollectTargetType = target.Type;
        mActive = true;
        mState = States.Move;
        mMoveAction = new FSquadActionMove();
        mMoveAction.Initialize(mSquad);
        mMoveAction.CommandID = mCommandID;
        // Failing to start the move does not fail the collect: the squad collects where it stands.
        if (!mMoveAction.Start(target, target.Position, range, moveType))
        {
            mMoveAction = null;
            mState = States.Collect;
        }
        return true;
    }

    public override FSquadAction HasAction(FSquadAction.Types t, bool countChild = true)
    {
        if (countChild && mMoveAction != null && mMoveAction.Type == t)
        {
            return mMoveAction;
        }
        return null;
    }

    public override void Update(float deltaTime)
    {
        if (!mActive || mPaused || IsComplete)
        {
            return;
        }
        // Checked before either state, so a dying target fails the action during the move too.
        if (!mTarget.Alive || mTarget.Dying)
        {
            mResult = Results.Failure;
            return;
        }
        if (mState == States.Move)
        {
            mMoveAction.Update(deltaTime);
            // The squad stops once within range, even with path left to walk.
            if (mMoveAction.IsComplete || mSquad.DistanceToSquad(mTarget) <= mRange)
            {
                mMoveAction.Release();
                mMoveAction = null;
                mState = States.Collect;
                // The animation is tagged with this action's ID, which lets Release find and stop
                // it.
                mSquad.DoUnitsPlayAnim(-1f, "Collect", true, 1f, mCommandID, mID);
            }
            return;
        }
        // The timer is not reset, so loot is generated once per action.
        mCollectTimer -= deltaTime;
        if (mCollectTimer > 0f)
        {
            return;
        }
        mTarget.GenerateLoot(mTarget.Type.LootTable, mSquad.Player, mSquad);
        // Only cache targets are used up, killed with this squad as killer.
        if (mTarget.IsType(FApp.ItemTypeManager.AbstractTypeIDs.Cache))
        {
            mTarget.Kill(mSquad, null);
        }
        mResult = Results.Success;
    }

    public override void Release()
    {
        if (mMoveAction != null)
        {
            mMoveAction.Release();
            mMoveAction = null;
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
