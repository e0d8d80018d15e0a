/*
 * Each frame runs a two-state loop. While the target is beyond the tool's reach, the unit moves
 * straight toward it in Approach; once in reach, it switches to Work and counts mWorkTimer down.
 * When the timer runs out, it either plays "Attack" and sets mStrikePending, or strikes at once.
 * ProcessAttackTag and ProcessEndTag deliver a pending strike. Strike records the squad's last
 * work time, then fires a projectile or applies the tool directly.
 */
using UnityEngine;

/// <summary>
/// Uses one of the unit's powers on a target unit or a ground point: approaches until the tool
/// reaches it, then strikes every AttackDelay seconds, on the Attack tag of the attack animation
/// when the unit has one, at once otherwise. A ranged tool shoots its projectile. Ends when the
/// target is dead.
/// </summary>
public class FUnitActionWork : FUnitAction
{
    public enum States
    {
        None,
        Approach,
        Work
    }

    protected States mState = States.None;
    protected FUnitActionTarget mTarget;
    protected MoveTypes mMoveType;
    protected FItemType mTool;
    protected float mWorkTimer;
    protected bool mStrikePending;

    public States State { get { return mState; } }
    /// <summary>
    /// Set this before StartAttack to delay the first strike by that many seconds; a negative value
    /// makes the first strike come on the first frame in reach.
    /// </summary>
    public float InitialWorkTimer = -1f;
    public override FUnit Target { get { return mTarget != null ? mTarget.Unit : null; } }
    public override Vector3 TargetPosition { get { return mTarget != null ? mTarget.Position : Vector3.zero; } }
    public override FItemType Tool { get { return mTool; } }

    public FUnitActionWork() : base(FUnitAction.Types.Work) { }

    /// <summary>
    /// The unit must have the power for the target's type, and a target unit must be alive.
    /// </summary>
    public static bool CanStartAttack(FUnit unit, FActionParams actionParams, FUnitActionTarget target)
    {
        if (unit == null || target == null)
        {
            return false;
        }
        if (target.Unit != null && (!target.Unit.Alive || target.Unit.Dying))
        {
            return false;
        }
        FPowerEntry power;
        string powerName = actionParams != null ? actionParams.AttackPowerName : null;
        return unit.GetTool(powerName, target.Unit != null ? target.Unit.Type : null, out power) != null;
    }

    public bool StartWork(FUnitActionTarget target, MoveTypes moveType, string powerName)
    {
        // Action params that are already set are kept, so powerName is then ignored.
        if (mActionParams == null)
        {
            mActionParams = new FActionParams(powerName);
        }
        return StartAttack(target, moveType);
    }

    public bool StartAttack(FUnitActionTarget target, MoveTypes moveType)
    {
        if (base.Start() == false || CanStartAttack(mUnit, mActionParams, target) == false)
        {
            return false;
        }
        FPowerEntry power;
        mTool = mUnit.GetTool(mActionParams != null ? mActionParams.AttackPowerName : null, target.Unit != null ? target.Unit.Type : null, out power);
        mTarget = target;
        mMoveType = moveType;
        mWorkTimer = InitialWorkTimer >= 0f ? InitialWorkTimer : 0f;
        mActive = true;
        mState = States.Approach;
        return true;
    }

    public override void Update(float deltaTime)
    {
        if (mPaused || IsComplete)
        {
            return;
        }
        if (mTarget.Unit != null)
        {
            if (!mTarget.Unit.Alive || mTarget.Unit.Dying)
            {
                mResult = Results.Success;
                return;
            }
            mTarget.Position = mTarget.Unit.Position;
        }

        Vector3 toTarget = mTarget.Position - mUnit.Position;
        toTarget.y = 0f;
        // Reach is the tool range plus half the target unit's placement width: a range of 2 and a
        // width of 3 give 3.5. A ground point adds nothing.
        float reach = mTool.Range + (mTarget.Unit != null ? mTarget.Unit.Type.PlacementSize.x * 0.5f : 0f);
        if (toTarget.magnitude > reach + FUtil.Epsilon)
        {
            // The walk or run animation restarts only on entering Approach, not every frame.
            if (mState != States.Approach)
            {
                mState = States.Approach;
                mUnit.PlayAnimation(mMoveType == MoveTypes.Walk ? "Walk" : "Run", mUnit.GetAnimationSpeed(), mID, false);
            }
            // A unit that cannot move, or is rooted, stays in Approach without moving.
            if (mUnit.Type.Moveable && !mUnit.AI.IsRooted)
            {
                // The step is capped at the gap to reach, so the unit stops at the edge of reach
                // instead of passing it.
                float step = Mathf.Min(mUnit.GetMoveSpeed(mMoveType) * deltaTime, toTarget.magnitude - reach);
                mUnit.FacePosition(mTarget.Position);
                mUnit.SetPosition(mUnit.Position + toTarget.normalized * step, false);
            }
            return;
        }

        mState = States.Work;
        mUnit.FacePosition(mTarget.Position);
        // The timer is frozen while a strike waits for its animation tag.
        if (mStrikePending)
        {
            return;
        }
        mWorkTimer -= deltaTime;
        if (mWorkTimer > 0f)
        {
            return;
        }
        // The timer is reset before the strike, whether the strike lands now or on a later tag.
        mWorkTimer = mTool.AttackDelay;
        if (mUnit.PlayAnimation("Attack", mUnit.GetAnimationSpeed(), mID, true))
        {
            mStrikePending = true;
        }
        else
        {
            Strike();
        }
    }

    public override bool ProcessAttackTag()
    {
        if (!mStrikePending)
        {
            // Returns false when no strike was waiting, reporting the tag as unused.
            return false;
        }
        mStrikePending = false;
        Strike();
        return true;
    }

    public override bool ProcessEndTag()
    {
        // If the animation ended without an Attack tag, the strike still happens at its end.
        if (mStrikePending)
        {
            mStrikePending = false;
            Strike();
        }
        return true;
    }

    /// <summary>
    /// Shoots the tool's projectile, or applies the tool to the target at once.
    /// </summary>
    protected void Strike()
    {
        if (FApp.World == null)
        {
            return;
        }
        if (mUnit.Squad != null && FApp.World != null)
        {
            mUnit.Squad.AI.LastWorkTime = FApp.World.GameTime;
        }
        // When the tool has a projectile type, a shot that returns a projectile ends the strike; a
        // null result falls through to applying the tool directly.
        if (FUtil.Valid(mTool.ProjectileType))
        {
            FItemType projectileType = mUnit.Player != null ? mUnit.Player.GetItemType(mTool.ProjectileType, true) : FApp.ItemTypeManager.GetDefaultType(mTool.ProjectileType);
            if (mUnit.AI.DoShootProjectile(mTarget, projectileType, mActionParams) != null)
            {
                return;
            }
        }
        FApp.World.ApplyTool(mTool, mTarget.Unit, null, mUnit.Player, mUnit, mTarget.Position, 1f + mUnit.BerzerkMultiplier(mTool));
    }
}
