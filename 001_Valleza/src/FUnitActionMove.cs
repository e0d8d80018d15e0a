/*
 * Moves a unit along a waypoint path each frame. Start and UpdateSquadMove fill mPath through
 * BuildPath, Update advances along it at move speed times deltaTime, and Arrive decides whether
 * reaching range or the last waypoint ends the action. When the target is a unit, its current
 * position overwrites the target point and the path's last waypoint every frame, so the path bends
 * toward a moving unit without being rebuilt.
 */
using UnityEngine;

/// <summary>
/// Walks, runs or charges the unit along a path to a point, or to a unit it follows, and ends
/// once within range of it. A squad move is retargeted in place as the formation moves.
/// </summary>
public class FUnitActionMove : FUnitAction
{
    protected FUnitActionTarget mTarget;
    protected float mRange;
    protected MoveTypes mMoveType;
    protected bool mDoPathing;
    protected FPath mPath = new FPath();
    protected int mCurrentWaypoint;

    public MoveTypes MoveType { get { return mMoveType; } }
    public override FUnit Target { get { return mTarget != null ? mTarget.Unit : null; } }
    public override Vector3 TargetPosition { get { return mTarget != null ? mTarget.Position : Vector3.zero; } }

    public FUnitActionMove() : base(FUnitAction.Types.Move) { }

    public bool Start(FUnitActionTarget target, float range, MoveTypes moveType, bool doPathing)
    {
        if (base.Start() == false || target == null)
        {
            return false;
        }
        mTarget = target;
        mRange = range;
        mMoveType = moveType;
        mDoPathing = doPathing;
        BuildPath();
        mActive = true;
        mUnit.PlayAnimation(mMoveType == MoveTypes.Walk ? "Walk" : "Run", mUnit.GetAnimationSpeed(), mID, false);
        return true;
    }

    public void UpdateSquadMove(Vector3 point, int commandID, MoveTypes moveType)
    {
        mTarget.Position = point;
        mCommandID = commandID;
        mMoveType = moveType;
        BuildPath();
    }

    public bool IsMovingTo(Vector3 point)
    {
        Vector3 delta = mTarget.Position - point;
        delta.y = 0f;
        return delta.magnitude < FUtil.Epsilon;
    }

    protected void BuildPath()
    {
        // Waypoint 0 is the unit's own starting position, so walking begins at index 1.
        mCurrentWaypoint = 1;
        // The path falls back to a straight two-waypoint line from unit to target when pathing is
        // off, there is no terrain, or no path is found.
        if (!mDoPathing || FApp.World == null || FApp.World.Terrain == null ||
            !FApp.World.Terrain.FindPath(mUnit.Position, mTarget.Position, mUnit.Type, mPath))
        {
            mPath.Clear();
            mPath.AddWaypoint(mUnit.Position);
            mPath.AddWaypoint(mTarget.Position);
        }
    }

    public override void Update(float deltaTime)
    {
        if (mPaused || IsComplete)
        {
            return;
        }
        if (mTarget.Unit != null)
        {
            if (!mTarget.Unit.Alive)
            {
                mResult = Results.Failure;
                return;
            }
            mTarget.Position = mTarget.Unit.Position;
            mPath.Waypoints[mPath.Waypoints.Count - 1].Waypoint = mTarget.Position;
        }

        Vector3 toTarget = mTarget.Position - mUnit.Position;
        toTarget.y = 0f;
        // Distance is measured on the ground plane only, and range plus Epsilon counts as arrived
        // before any step is taken.
        if (toTarget.magnitude <= mRange + FUtil.Epsilon)
        {
            Arrive();
            return;
        }

        float step = mUnit.GetMoveSpeed(mMoveType) * deltaTime;
        Vector3 position = mUnit.Position;
        // One frame's step can pass several waypoints. With a step of 3 and the next waypoint 1
        // away, the unit reaches it with 2 left and moves those 2 toward the waypoint after it.
        while (step > 0f && mCurrentWaypoint < mPath.Waypoints.Count)
        {
            Vector3 waypoint = mPath.Waypoints[mCurrentWaypoint].Waypoint;
            // The waypoint takes the current height, so height differences add nothing to the
            // distance.
            waypoint.y = position.y;
            float distance = (waypoint - position).magnitude;
            if (distance > step)
            {
                mUnit.FacePosition(waypoint);
                position = Vector3.MoveTowards(position, waypoint, step);
                step = 0f;
            }
            else
            {
                position = waypoint;
                step -= distance;
                ++mCurrentWaypoint;
            }
        }
        mUnit.SetPosition(position, false);

        // Passing the last waypoint calls Arrive even if the unit is still outside range.
        if (mCurrentWaypoint >= mPath.Waypoints.Count)
        {
            Arrive();
        }
    }

    /// <summary>
    /// A squad move waits at its place while the squad's formation still moves on.
    /// </summary>
    protected void Arrive()
    {
        // While the squad's move is still in its Move state, the result stays unset, so Update
        // keeps running and checks again each frame.
        if (mSquadAction && mUnit.Squad != null)
        {
            FSquadActionMove squadMove = mUnit.Squad.AI.GetActionByType(FSquadAction.Types.Move, 0, true) as FSquadActionMove;
            if (squadMove != null && squadMove.State == FSquadActionMove.States.Move)
            {
                return;
            }
        }
        mResult = Results.Success;
    }
}
