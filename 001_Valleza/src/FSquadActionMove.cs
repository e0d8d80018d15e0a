/*
 * The squad moves as one formation point walked along a path, while each unit is ordered to its
 * own place around that point. Path search runs inside SetState: a found path leads straight to
 * Move, and a failed search leads to a timed wait and another try. Update moves the squad's
 * position along the waypoints; when following a squad, it finishes in range or searches again if
 * the target has strayed. Arrive orders the units once more and waits for their actions to finish.
 * Charge, Collect and Work each own one of these as a child, calling its Update and Release.
 */
using UnityEngine;

/// <summary>
/// Moves the squad's formation along a path to a point, or to within range of a squad it
/// follows, with each unit walking to its place in the formation. Ends when the squad is there
/// and its units have stopped; fails when no path is found after a few tries.
/// </summary>
public class FSquadActionMove : FSquadAction
{
    public enum States
    {
        None,
        Path,
        WaitForRepath,
        Move,
        Arrive
    }

    /// <summary>
    /// Seconds waited before a failed path search is tried again.
    /// </summary>
    public const float cRepathTime = 1f;
    /// <summary>
    /// Counts failed searches over the whole action: the first search plus three retries, so the
    /// fourth failure ends it.
    /// </summary>
    public const int cMaxRepaths = 3;

    protected States mState = States.None;
    protected FSquad mTargetSquad;
    protected Vector3 mTargetPosition;
    protected float mRange;
    protected MoveTypes mMoveType;
    protected FPath mPath = new FPath();
    /// <summary>
    /// Index of the next waypoint to walk to; a new path starts it at 1, past the path's first
    /// waypoint.
    /// </summary>
    protected int mCurrentWaypoint;
    protected float mRepathTimer;
    protected int mRepaths;

    public States State { get { return mState; } }
    public override FSquad TargetSquad { get { return mTargetSquad; } }
    public override Vector3 TargetPosition { get { return mTargetPosition; } }

    public FSquadActionMove() : base(FSquadAction.Types.Move) { }

    public bool Start(FSquad targetSquad, Vector3 point, float range, MoveTypes moveType)
    {
        if (base.Start() == false || mSquad.Moveable == false)
        {
            return false;
        }
        mTargetSquad = targetSquad;
        // A target squad's position overrides the given point.
        mTargetPosition = targetSquad != null ? targetSquad.Position : point;
        mRange = range;
        mMoveType = moveType;
        mActive = true;
        // The path is sought at once, so on success the units already have their orders when Start
        // returns.
        SetState(States.Path);
        return mState != States.None;
    }

    protected void SetState(States newState)
    {
        mState = newState;
        switch (newState)
        {
            case States.Path:
                {
                    if (FApp.World.Terrain.FindPath(mSquad.Position, mTargetPosition, mSquad.Type, mPath))
                    {
                        mCurrentWaypoint = 1;
                        SetState(States.Move);
                    }
                    else if (++mRepaths > cMaxRepaths)
                    {
                        // The state stays Path; the failed result ends the action.
                        mResult = Results.Failure;
                    }
                    else
                    {
                        mRepathTimer = cRepathTime;
                        mState = States.WaitForRepath;
                    }
                    break;
                }
            case States.Move:
            case States.Arrive:
                {
                    // Arrive orders the units again, so they take their places around the squad's
                    // final position.
                    OrderUnits();
                    break;
                }
        }
    }

    /// <summary>
    /// Sends every unit to its place in the formation.
    /// </summary>
    protected void OrderUnits()
    {
        FUnitAction.MoveTypes unitMoveType = ConvertSquadMoveTypeToUnitMoveType(mMoveType);
        for (int i = 0; i < mSquad.Units.Count; ++i)
        {
            FUnit unit = mSquad.Units[i].Unit;
            unit.AI.DoSquadMove(mSquad.GetDesiredPosition(unit), mCommandID, mID, unitMoveType);
        }
    }

    public override void Update(float deltaTime)
    {
        if (!mActive || mPaused || IsComplete)
        {
            return;
        }
        // Stamped on every active update, the repath wait included.
        mSquadAI.LastMoveTime = FApp.World.GameTime;
        switch (mState)
        {
            case States.WaitForRepath:
                {
                    mRepathTimer -= deltaTime;
                    if (mRepathTimer <= 0f)
                    {
                        SetState(States.Path);
                    }
                    break;
                }
            case States.Move:
                {
                    UpdateMove(deltaTime);
                    break;
                }
            case States.Arrive:
                {
                    if (UnitActionsDone())
                    {
                        mResult = Results.Success;
                    }
                    break;
                }
        }
    }

    protected void UpdateMove(float deltaTime)
    {
        if (mTargetSquad != null)
        {
            if (!mTargetSquad.Alive)
            {
                mResult = Results.Failure;
                return;
            }
            // Range is measured squad to squad, so a follow can end before the path does.
            if (mSquad.DistanceToSquad(mTargetSquad) <= mRange)
            {
                SetState(States.Arrive);
                return;
            }
            // Follows a target that has moved off the end of the path.
            if ((mTargetSquad.Position - mTargetPosition).magnitude > FTerrain.cTerrainTileSize.x)
            {
                mTargetPosition = mTargetSquad.Position;
                SetState(States.Path);
                return;
            }
        }

        // A run speed of 4 and a deltaTime of 0.5 give a step of 2, doubled to 4 for a charge.
        float step = (mMoveType == MoveTypes.Walk ? mSquad.WalkSpeed : mSquad.RunSpeed) * deltaTime;
        if (mMoveType == MoveTypes.Charge)
        {
            step *= 2f;
        }
        Vector3 position = mSquad.Position;
        // One step can pass several waypoints: with 4 to go and a waypoint 1.5 away, the squad
        // lands on it and carries 2.5 toward the next.
        while (step > 0f && mCurrentWaypoint < mPath.Waypoints.Count)
        {
            Vector3 waypoint = mPath.Waypoints[mCurrentWaypoint].Waypoint;
            Vector3 delta = waypoint - position;
            // Distance is measured on the flat; reaching a waypoint still takes its height.
            delta.y = 0f;
            if (delta.magnitude > step)
            {
                // Facing turns only on a partial step, toward the waypoint being walked to.
                mSquad.Facing = delta.normalized;
                position += delta.normalized * step;
                step = 0f;
            }
            else
            {
                position = waypoint;
                step -= delta.magnitude;
                ++mCurrentWaypoint;
            }
        }
        mSquad.SetPosition(position);
        if (mCurrentWaypoint >= mPath.Waypoints.Count)
        {
            // Arrival by path end holds for a target squad too, even when not yet in range.
            SetState(States.Arrive);
        }
    }

    public override void Release()
    {
        for (int i = 0; i < mSquad.Units.Count; ++i)
        {
            // Stops the units' moves under this action's command ID.
            mSquad.Units[i].Unit.AI.StopMoveActionsFromSquad(mCommandID);
        }
    }
}
