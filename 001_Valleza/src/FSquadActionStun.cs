using UnityEngine;

/// <summary>
/// Stuns every unit of the squad for the duration, knocked back along the direction when asked;
/// ends when the units are free again. It cannot be stopped.
/// </summary>
public class FSquadActionStun : FSquadAction
{
    public const float cKnockbackDuration = 0.3f;
    public const float cKnockbackDistance = 2f;

    public override bool Stoppable { get { return false; } }

    public FSquadActionStun() : base(FSquadAction.Types.Stun) { }

    public bool Start(float duration, bool knockback, Vector3 knockbackDir)
    {
        if (base.Start() == false)
        {
            return false;
        }
        knockbackDir.y = 0f;
        Vector3 offset = knockbackDir.normalized * cKnockbackDistance;
        for (int i = 0; i < mSquad.Units.Count; ++i)
        {
            mSquad.Units[i].Unit.AI.DoStun(duration, knockback, cKnockbackDuration, offset, mCommandID, mID);
        }
        if (knockback)
        {
            mSquad.SetPosition(mSquad.Position + offset);
        }
        mActive = true;
        return true;
    }

    public override void Update(float deltaTime)
    {
        if (mActive && !IsComplete && UnitActionsDone())
        {
            mResult = Results.Success;
        }
    }
}
