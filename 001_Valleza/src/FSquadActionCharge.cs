/*
 * The squad charges by driving a child FSquadActionMove of type Charge; once that move completes,
 * each unit strikes the squads around it and the action succeeds. Start must succeed first, since
 * Update calls the move action it creates. The child move shares this action's command ID, so its
 * unit orders belong to the same command.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Charges the squad to a point, at twice its run speed; on arrival the units' charge power
/// strikes every enemy squad within its reach. Cannot be stopped once started.
/// </summary>
public class FSquadActionCharge : FSquadAction
{
    public const float cChargeDistance = 8f;

    protected FSquadActionMove mMoveAction;
    protected string mPowerName;

    public override bool Stoppable { get { return false; } }

    public FSquadActionCharge() : base(FSquadAction.Types.Charge) { }

    public bool Start(FSquad target, Vector3 point, string unitPowerName)
    {
        if (base.Start() == false)
        {
            return false;
        }
        // An empty or invalid power name falls back to the Charge action's name.
        mPowerName = FUtil.Valid(unitPowerName) ? unitPowerName : FPowerEntry.Actions.Charge.ToString();
        mMoveAction = new FSquadActionMove();
        mMoveAction.Initialize(mSquad);
        mMoveAction.CommandID = mCommandID;
        // Range 0 means the move ends at the path's end or on touching the target squad.
        if (!mMoveAction.Start(target, point, 0f, MoveTypes.Charge))
        {
            return false;
        }
        mActive = true;
        return true;
    }

    public override FSquadAction HasAction(FSquadAction.Types t, bool countChild = true)
    {
        // Only the child move is reported, and only while it exists.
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
        mMoveAction.Update(deltaTime);
        if (!mMoveAction.IsComplete)
        {
            return;
        }
        // The child is released and nulled before the strike, so a later Release does nothing.
        mMoveAction.Release();
        mMoveAction = null;
        for (int i = 0; i < mSquad.Units.Count; ++i)
        {
            FUnit unit = mSquad.Units[i].Unit;
            FPowerEntry power;
            // Units without a tool for the power take no part.
            FItemType tool = unit.GetTool(mPowerName, null, out power);
            if (tool == null)
            {
                continue;
            }
            List<FSquad> squads = new List<FSquad>();
            FApp.World.GetSquadsInArea(ref squads, unit.Position, tool.Range, true, unit.PlayerID, false);
            // The strength factor is 1 plus the unit's berzerk multiplier; a multiplier of 0.5
            // gives 1.5.
            FApp.World.ApplyTool(tool, null, squads, unit.Player, unit, unit.Position, 1f + unit.BerzerkMultiplier(tool));
        }
        // Success comes in the same update as arrival, after every unit has struck.
        mResult = Results.Success;
    }

    public override void Release()
    {
        if (mMoveAction != null)
        {
            mMoveAction.Release();
            mMoveAction = null;
        }
    }
}
