using UnityEngine;

/// <summary>
/// An orb unit that waits its turn in a row of orbs (order tenths of a second), then flies from
/// where it was spawned to a squad of the target player (the preferred one while it lives, else
/// the nearest) and ends there.
/// </summary>
public class FUnitActionOrb : FUnitAction
{
    public const float cOrderDelay = 0.1f;

    protected float mDelay;
    protected FPlayer mTargetPlayer;
    protected FSquad mTargetSquad;

    public override bool Stoppable { get { return false; } }

    public FUnitActionOrb() : base(FUnitAction.Types.Orb) { }

    public bool Start(FUnit orb, float order, Vector3 spawnPosition, FPlayer targetPlayer, FSquad preferredSquad)
    {
        if (base.Start() == false || targetPlayer == null)
        {
            return false;
        }
        mDelay = order * cOrderDelay;
        mTargetPlayer = targetPlayer;
        mTargetSquad = preferredSquad;
        orb.SetPosition(spawnPosition, true);
        mActive = true;
        return true;
    }

    public override void Update(float deltaTime)
    {
        if (mPaused || IsComplete)
        {
            return;
        }
        if (mDelay > 0f)
        {
            mDelay -= deltaTime;
            return;
        }
        if (mTargetSquad == null || !mTargetSquad.Alive)
        {
            mTargetSquad = FApp.World.FindClosestSquad(mUnit.Position, mTargetPlayer);
            if (mTargetSquad == null)
            {
                mResult = Results.Failure;
                mUnit.FinishDeath();
                return;
            }
        }
        Vector3 toTarget = mTargetSquad.Position - mUnit.Position;
        float step = mUnit.Type.RunSpeed * deltaTime;
        if (toTarget.magnitude > step)
        {
            mUnit.SetPosition(mUnit.Position + toTarget.normalized * step, false);
            return;
        }
        mResult = Results.Success;
        mUnit.FinishDeath();
    }
}
