/*
 * Keeps a unit stunned for the given duration while "Stun" plays. It can also slide the unit by a
 * fixed offset, spread evenly over the knockback time, during the first frames.
 */
using UnityEngine;

/// <summary>
/// Stuns the unit for a time; with knockback it is first pushed by the offset over the knockback
/// duration. Unstoppable.
/// </summary>
public class FUnitActionStun : FUnitAction
{
    protected float mRemainingDuration;
    protected float mKnockbackRemaining;
    protected Vector3 mKnockbackVelocity;

    public override bool Stoppable { get { return false; } }

    public FUnitActionStun() : base(FUnitAction.Types.Stun) { }

    public bool Start(float duration, bool knockback, float knockbackDuration, Vector3 knockbackOffset)
    {
        if (base.Start() == false)
        {
            return false;
        }
        mRemainingDuration = duration;
        // A knockback duration at or below Epsilon is skipped, so there is never a division by
        // zero. For example, an offset of (4,0,0) over 0.5 s gives a velocity of (8,0,0).
        if (knockback && knockbackDuration > FUtil.Epsilon)
        {
            mKnockbackRemaining = knockbackDuration;
            mKnockbackVelocity = knockbackOffset / knockbackDuration;
        }
        mUnit.PlayAnimation("Stun", mUnit.GetAnimationSpeed(), mID, true);
        mActive = true;
        return true;
    }

    public override void Update(float deltaTime)
    {
        if (mPaused || IsComplete)
        {
            return;
        }
        if (mKnockbackRemaining > 0f)
        {
            // The last step is clamped to the time left, so the total shift matches the offset
            // exactly.
            float step = Mathf.Min(deltaTime, mKnockbackRemaining);
            mKnockbackRemaining -= step;
            mUnit.SetPosition(mUnit.Position + mKnockbackVelocity * step, false);
        }
        mRemainingDuration -= deltaTime;
        if (mRemainingDuration <= 0f)
        {
            mResult = Results.Success;
        }
    }
}
