/*
 * Flies a squad toward random nearby points at random heights and kills it once it strays past the
 * map edge. Start activates the action and enters Birth. The first Update picks a target and
 * enters Path, which builds a straight two-point path from the current position. The next Update
 * switches to Move and steers each frame through ComputeDesiredPosition, writing position and
 * facing back to the squad. A new target is chosen whenever the last waypoint is reached or the
 * move timer runs out. Flap and Glide animations follow climbing and descending, and alternate on
 * a random timer while level. The action is marked persistent and post-game persistent.
 */
using UnityEngine;

public class FSquadActionBird : FSquadAction
{
    public enum States
    {
        None,
        Birth,
        Path,
        Move,
        Fail
    }

    public enum AnimationStates
    {
        None,
        Flap,
        Glide
    }

    //public ==============================================

    
    public static float cAcceleration = 1.0f;
    public static float cMoveEpsilon = 0.01f;
    public static float cMinAnimationSpeed = 0.9f;
    public static float cMaxAnimationSpeed = 1.1f;
    public static float cMinHeight = 8.0f;
    public static float cMaxHeight = 12.0f;
    public static float cOffMapKillDistance = 10.0f;

    public FSquadActionBird.States State { get { return mState; } }

    //protected ===========================================
    
    protected FSquadActionTarget mTarget = null;
    protected FSquadActionBird.States mState = FSquadActionBird.States.None;
    protected FSquadActionBird.AnimationStates mAnimationState = FSquadActionBird.AnimationStates.None;
    protected float mSpeed = 0.0f;
    protected float mDesiredSpeed = 0.0f;
    /// <summary>
    /// mRange is the horizontal distance at which a waypoint counts as reached. mTurnLimit is the
    /// most the facing may rotate per call, in radians; it is not scaled by deltaTime.
    /// </summary>
    protected float mRange = 2.0f;
    protected float mTurnLimit = 0.01f;
    protected FPath mPath = new FPath();
    protected int mCurrentWaypoint = -1;
    /// <summary>
    /// Both timers are disabled while negative; UpdateMove only counts them down when they are zero
    /// or more.
    /// </summary>
    protected float mAnimationTimer = -1.0f;
    protected float mMoveTimer = -1.0f;
    protected float mDesiredHeight = cMinHeight;


    //public ==============================================

    public FSquadActionBird() : base(FSquadAction.Types.Bird)
    {
        
    }

    public override void Initialize(FSquad squad)
    {
        base.Initialize(squad);

        mPersistent = true;
        mPostGamePersistent = true;
    }
    /// <summary>
    /// Takes no target; the first Update picks one.
    /// </summary>
    public override bool Start()
    {
        if (!base.Start()) { return false; }

        mActive = true;

        SetState(FSquadActionBird.States.Birth);

        return true;
    }

    
    //protected ===========================================

    protected void SetState(FSquadActionBird.States newState)
    {
        // Path without a target, or Move with an empty path, switches to Fail and returns; the
        // nested call records Fail as the state. Move starts at waypoint 1 because waypoint 0 is
        // the squad's own position.
        switch (newState)
        {
            case FSquadActionBird.States.Birth:
                {
                    mSpeed = mSquad.WalkSpeed;
                    SetAnimationState(FSquadActionBird.AnimationStates.Flap);
                    break;
                }
            case FSquadActionBird.States.Path:
                {
                    if(mTarget == null)
                    {
                        SetState(FSquadActionBird.States.Fail);
                        return;
                    }

                    mPath.Clear();
                    mPath.AddWaypoint(mSquad.Position);
                    mPath.AddWaypoint(mTarget.Position);

                    break;
                }
            case FSquadActionBird.States.Move:
                {
                    if (mPath.Waypoints.Count <= 0)
                    {
                        SetState(FSquadActionBird.States.Fail);
                        return;
                    }
                    
                    if (mPath.Waypoints.Count > 1)
                    {
                        mCurrentWaypoint = 1;
                    }
                    else
                    {
                        mCurrentWaypoint = 0;
                    }

                    break;
                }
            case FSquadActionBird.States.Fail:
                {
                    mSquad.Kill(null, null);
                    break;
                }
        }

        mState = newState;
    }

    public override void Update(float deltaTime)
    {
        if (!mActive)
        {
            return;
        }

        if (mPaused) { return; }

        // Only x and z are checked. For example, with SizeX 64 and a tile width of 2, the squad
        // dies once x drops below -10 or exceeds 138.
        if (mSquad.Position.x < -cOffMapKillDistance
                || mSquad.Position.z < -cOffMapKillDistance
                || mSquad.Position.x > FApp.World.Terrain.SizeX * FTerrain.cTerrainTileSize.x + cOffMapKillDistance
                || mSquad.Position.z > FApp.World.Terrain.SizeZ * FTerrain.cTerrainTileSize.z + cOffMapKillDistance)
        {
            SetState(FSquadActionBird.States.Fail);
            return;
        }

        // Birth and Path each last a single frame: Path switches to Move and moves in that same
        // frame. Fail has no case, so nothing further happens here.
        switch (mState)
        {
            case FSquadActionBird.States.Birth:
                {
                    FindNewTargetPosition();
                    SetState(FSquadActionBird.States.Path);
                    break;
                }
            case FSquadActionBird.States.Path:
                {
                    SetState(FSquadActionBird.States.Move);
                    UpdateMove(deltaTime);
                    break;
                }
            case FSquadActionBird.States.Move:
                {
                    UpdateMove(deltaTime);

                    break;
                }
        }
    }

    /// <summary>
    /// When the move timer expires, the squad retargets and skips movement for this frame.
    /// Otherwise the computed position and facing are applied and units are snapped to their squad
    /// positions. With the two-point path, reaching waypoint 1 pushes the index to 2, which equals
    /// the count, so a new target is picked.
    /// </summary>
    protected void UpdateMove(float deltaTime)
    {
        if (mAnimationTimer >= 0.0f)
        {
            mAnimationTimer -= deltaTime;
            if (mAnimationTimer < 0.0f)
            {
                FlipAnimation();
            }
        }

        if (mMoveTimer >= 0.0f)
        {
            mMoveTimer -= deltaTime;
            if (mMoveTimer < 0.0f)
            {
                FindNewTargetPosition();
                SetState(FSquadActionBird.States.Path);
                return;
            }
        }

        Vector3 desiredPosition = mSquad.Position;
        Vector3 desiredFacing = mSquad.Facing;

        bool reachedWaypoint = ComputeDesiredPosition(ref desiredPosition, ref desiredFacing, deltaTime);

        mSquad.SetPosition(desiredPosition);
        mSquad.Facing = desiredFacing;
        mSquad.ForceUnitsToSquadPositions(true);
        if(reachedWaypoint)
        {
            mCurrentWaypoint++;
            if(mCurrentWaypoint >= mPath.Waypoints.Count)
            {
                FindNewTargetPosition();
                SetState(FSquadActionBird.States.Path);
            }
        }
    }

    /// <summary>
    /// Returns true when the current waypoint is reached. It also returns true, leaving the
    /// position unchanged, when the path is missing or the index is past the end.
    /// </summary>
    public bool ComputeDesiredPosition(ref Vector3 desiredPosition, ref Vector3 desiredFacing, float deltaTime)
    {
        desiredPosition = mSquad.Position;
        desiredFacing = mSquad.Facing;

        if (mPath == null || mPath.Waypoints == null || mPath.Waypoints.Count <= mCurrentWaypoint || mPath.Waypoints[mCurrentWaypoint] == null)
        {
            return true;
        }

        Vector3 waypoint = mPath.Waypoints[mCurrentWaypoint].Waypoint;
        // Distance is horizontal only; y is zeroed so the altitude gap does not count toward
        // arrival.
        Vector3 dir = waypoint - mSquad.Position;
        dir.y = 0.0f;
        float distance = dir.magnitude;
        // Snaps straight onto the waypoint, including its y, and returns without touching speed,
        // facing or height.
        if (distance < cMoveEpsilon)
        {
            desiredPosition = waypoint;
            return true;
        }

        bool reachedWaypoint = false;
        // Arrival is flagged within mRange, but the squad still moves this frame.
        if (distance < mRange)
        {
            reachedWaypoint = true;
        }

        dir.Normalize();
        // Movement follows this turned facing rather than dir, so the squad curves toward the
        // target instead of heading straight at it; a magnitude delta of 0 keeps the facing's
        // length.
        Vector3 newFacing = Vector3.RotateTowards(mSquad.Facing, dir, mTurnLimit, 0.0f);

        // Speed moves linearly toward mDesiredSpeed and is clamped so it does not overshoot. For
        // example, speed 2, target 3, acceleration 1 and deltaTime 0.5 give 2.5, then 3.0.
        if (mSpeed > mDesiredSpeed)
        {
            mSpeed -= cAcceleration * deltaTime;
            if (mSpeed < mDesiredSpeed)
            {
                mSpeed = mDesiredSpeed;
            }
        }
        else
        {
            mSpeed += cAcceleration * deltaTime;
            if (mSpeed > mDesiredSpeed)
            {
                mSpeed = mDesiredSpeed;
            }
        }

        float move = deltaTime * mSpeed;
        float height = mSquad.Position.y;
        // The vertical step equals the forward step, so climbing and descending run at the same
        // rate as horizontal travel.
        float heightDelta = mSpeed * deltaTime;
        // Climbing flaps and descending glides. On reaching the desired height, the animation
        // switches to the opposite state and starts the alternation timer; while the height is
        // changing, the timer is disabled. If already level with no timer running, one is started.
        if (height < mDesiredHeight)
        {
            height += heightDelta;
            if (height > mDesiredHeight)
            {
                height = mDesiredHeight;

                SetAnimationState(FSquadActionBird.AnimationStates.Glide);
                ResetAnimationTimer();
            }
            else
            {
                SetAnimationState(FSquadActionBird.AnimationStates.Flap);
                mAnimationTimer = -1.0f;
            }
        }
        else if (height > mDesiredHeight)
        {
            height -= heightDelta;
            if (height < mDesiredHeight)
            {
                height = mDesiredHeight;

                SetAnimationState(FSquadActionBird.AnimationStates.Flap);
                ResetAnimationTimer();
            }
            else
            {
                SetAnimationState(FSquadActionBird.AnimationStates.Glide);
                mAnimationTimer = -1.0f;
            }
        }
        else if(mAnimationTimer < 0.0f)
        {
            ResetAnimationTimer();
        }

        // The new position is the current position plus facing times move; the y from that sum is
        // then replaced by the computed height.
        desiredPosition = newFacing * move;
        desiredPosition = desiredPosition + mSquad.Position;
        desiredPosition.y = height;
        desiredFacing = newFacing;

        return reachedWaypoint;
    }

    /// <summary>
    /// Alternates between the two states and rearms the timer, so level flight keeps toggling at
    /// random intervals.
    /// </summary>
    protected void FlipAnimation()
    {
        if (mAnimationState == FSquadActionBird.AnimationStates.Glide)
        {
            SetAnimationState(FSquadActionBird.AnimationStates.Flap);
        }
        else
        {
            SetAnimationState(FSquadActionBird.AnimationStates.Glide);
        }

        ResetAnimationTimer();
    }

    /// <summary>
    /// Skips a repeated state, so the animation is not restarted every frame.
    /// </summary>
    protected void SetAnimationState(FSquadActionBird.AnimationStates newState)
    {
        if (newState == mAnimationState)
        {
            return;
        }

        switch (newState)
        {
            case FSquadActionBird.AnimationStates.Flap:
                {
                    SetAnimation("Flap");
                    break;
                }
            case FSquadActionBird.AnimationStates.Glide:
                {
                    SetAnimation("Glide");
                    break;
                }
        }

        mAnimationState = newState;
    }

    /// <summary>
    /// Each call draws a playback speed between 0.9 and 1.1 by default and passes mID, so the unit
    /// animations are tied to this squad action.
    /// </summary>
    protected void SetAnimation(string animationName)
    {
        float speed = FRandom.Generic.RangeFloat(cMinAnimationSpeed, cMaxAnimationSpeed);

        mSquad.DoUnitsPlayAnim(-1.0f, animationName, false, speed, -1, mID);
    }

    protected void ResetAnimationTimer()
    {
        if(mSquad == null)
        {
            return;
        }

        // The timer is drawn uniformly around the squad type's SearchTimeout, spread by its
        // variance. For example, a timeout of 4 with variance 2 gives 3 to 5.
        float min = mSquad.Type.SearchTimeout - mSquad.Type.SearchTimeoutVariance / 2.0f;
        float max = mSquad.Type.SearchTimeout + mSquad.Type.SearchTimeoutVariance / 2.0f;

        mAnimationTimer = FRandom.Generic.RangeFloat(min, max);
    }

    protected void FindNewTargetPosition()
    {
        // The random vector has a y part, so the horizontal distance can be shorter than the drawn
        // distance; y is overwritten below.
        Vector3 dir = FApp.World.Random.RangeVector3(-1.0f, 1.0f);
        dir.Normalize();
        // Uniform between half and all of WanderDistance; for example, a WanderDistance of 20
        // gives 10 to 20.
        float distance = FApp.World.Random.RangeFloat(0.0f, mSquad.Type.WanderDistance / 2.0f) + mSquad.Type.WanderDistance / 2.0f;

        Vector3 position = dir * distance;
        position += mSquad.Position;

        mDesiredHeight = FApp.World.Random.RangeFloat(cMinHeight, cMaxHeight);
        position.y = mDesiredHeight;

        mDesiredSpeed = FRandom.Generic.RangeFloat(mSquad.WalkSpeed, mSquad.RunSpeed);
        // Allows 1.5 times the expected travel time. For example, distance 15 at speed 5 gives 4.5
        // before retargeting.
        mMoveTimer = (distance / mDesiredSpeed) * 1.5f;

        // A single target object is created once and reused; only its position changes afterward.
        if (mTarget == null)
        {
            mTarget = new FSquadActionTarget(null, position);
        }
        else
        {
            mTarget.Position = position;
        }
    }
}
