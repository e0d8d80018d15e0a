/*
 * Ends a unit's life. Start turns the unit toward the killer when a position is known, plays the
 * given death sequence or else "Death", and can fade the unit's particle systems. Update counts
 * cDeathTime down and then calls ProcessEndTag, the same method an animation end tag reaches.
 * Whichever comes first sets Success and calls FinishDeath; later calls see IsComplete and do
 * nothing.
 */
using UnityEngine;

/// <summary>
/// The unit falls facing its killer and plays its death animation; when that ends (or after
/// cDeathTime without one) the unit is dead and the world removes it.
/// </summary>
public class FUnitActionDeath : FUnitAction
{
    public const float cDeathTime = 1f;

    protected Vector3? mKillerPosition;
    protected string mDeathSequence;
    protected float mCapParticleLifetime;
    protected float mTimer;

    public override bool Stoppable { get { return false; } }

    public FUnitActionDeath(Vector3? killerPosition, string deathSequence, float capParticleLifetime) : base(FUnitAction.Types.Death)
    {
        mKillerPosition = killerPosition;
        mDeathSequence = deathSequence;
        mCapParticleLifetime = capParticleLifetime;
    }

    public override bool Start()
    {
        if (base.Start() == false)
        {
            return false;
        }
        if (mKillerPosition.HasValue)
        {
            mUnit.FacePosition(mKillerPosition.Value);
        }
        mTimer = cDeathTime;
        mUnit.PlayAnimation(FUtil.Valid(mDeathSequence) ? mDeathSequence : "Death", mUnit.GetAnimationSpeed(), mID, true);
        // A negative capParticleLifetime skips the fade; zero or more is passed through as the
        // fade time.
        if (mCapParticleLifetime >= 0f && mUnit.GOWrapper != null)
        {
            mUnit.GOWrapper.FadeParticleSystems(mCapParticleLifetime);
        }
        mActive = true;
        return true;
    }

    public override void Update(float deltaTime)
    {
        if (IsComplete)
        {
            return;
        }
        mTimer -= deltaTime;
        if (mTimer <= 0f)
        {
            ProcessEndTag();
        }
    }

    public override bool ProcessEndTag()
    {
        if (!IsComplete)
        {
            mResult = Results.Success;
            mUnit.FinishDeath();
        }
        return true;
    }
}
