/*
 * Flies a projectile unit straight toward its target each frame, with no pathing, and follows the
 * target unit while it lives. When the remaining distance is no more than one frame's step, it
 * snaps onto the target position. It then looks up the owner's tool for the attack power and the
 * target's type, applies it there, and removes the projectile through FinishDeath.
 */
using UnityEngine;

/// <summary>
/// Flies a projectile unit to its target at the projectile's run speed; on arrival its owner's
/// tool is applied there, and the projectile ends.
/// </summary>
public class FUnitActionProjectile : FUnitAction
{
    protected FUnit mOwner;
    protected FUnitActionTarget mTarget;

    public override FUnit Target { get { return mTarget != null ? mTarget.Unit : null; } }
    public override Vector3 TargetPosition { get { return mTarget != null ? mTarget.Position : Vector3.zero; } }
    public override bool Stoppable { get { return false; } }

    public FUnitActionProjectile() : base(FUnitAction.Types.Projectile) { }

    public bool Start(FUnit ownerUnit, FUnitActionTarget target)
    {
        if (base.Start() == false || ownerUnit == null || target == null)
        {
            return false;
        }
        mOwner = ownerUnit;
        mTarget = target;
        mActive = true;
        return true;
    }

    public override void Update(float deltaTime)
    {
        if (mPaused || IsComplete)
        {
            return;
        }
        // Once the target unit is dead it is no longer followed, so the projectile flies on to the
        // last position it had.
        if (mTarget.Unit != null && mTarget.Unit.Alive)
        {
            mTarget.Position = mTarget.Unit.Position;
        }
        Vector3 toTarget = mTarget.Position - mUnit.Position;
        float step = mUnit.Type.RunSpeed * deltaTime;
        if (toTarget.magnitude > step)
        {
            mUnit.FacePosition(mTarget.Position);
            mUnit.SetPosition(mUnit.Position + toTarget.normalized * step, false);
            return;
        }
        mUnit.SetPosition(mTarget.Position, false);
        FPowerEntry power;
        FItemType tool = mOwner.GetTool(mActionParams != null ? mActionParams.AttackPowerName : null, mTarget.Unit != null ? mTarget.Unit.Type : null, out power);
        if (tool != null && FApp.World != null)
        {
            // A target that died in flight is passed as no unit; the tool is still applied at the
            // point.
            FUnit target = (mTarget.Unit != null && mTarget.Unit.Alive) ? mTarget.Unit : null;
            // The final argument is one plus the owner's berzerk multiplier for this tool.
            FApp.World.ApplyTool(tool, target, null, mOwner.Player, mOwner, mTarget.Position, 1f + mOwner.BerzerkMultiplier(tool));
        }
        mResult = Results.Success;
        mUnit.FinishDeath();
    }
}
