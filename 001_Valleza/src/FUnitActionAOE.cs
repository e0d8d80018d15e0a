/*
 * A persistent, unstoppable aura that applies its tool to squads returned by the world's area
 * query around its unit, tracking them from frame to frame. Squads that enter get the tool once
 * and have DOT and root durations set to -1. Squads that leave, or all tracked squads on Release,
 * get the tool's durations back. With a positive duration, the aura ends by killing its own unit.
 */
using System.Collections;
using System.Collections.Generic;

public class FUnitActionAOE : FUnitAction
{
    public float Scale { get { return mScale; } set { mScale = value; } }
    public override bool Stoppable { get { return false; } }

    protected FItemType mToolType;
    protected List<FSquad> mSquadsInArea = new List<FSquad>();
    protected float mTimeElapsed = 0f;

    /// <summary>
    /// Multiplies the tool's DamageAOERadius.
    /// </summary>
    protected float mScale = 1f;
    /// <summary>
    /// Values at or below FUtil.Epsilon keep the aura running until its unit dies.
    /// </summary>
    protected float mDuration = -1f;

    public FUnitActionAOE() : base(FUnitAction.Types.AOE)
    {
        mPersistent = true;
    }

    /// <summary>
    /// Treats every tracked squad as leaving, so held durations are restored.
    /// </summary>
    public override void Release()
    {
        for (int a = 0; a < mSquadsInArea.Count; a++)
        {
            FSquad item = mSquadsInArea[a];
            SquadExitedDamageArea(item);
        }
        mSquadsInArea.Clear();
        base.Release();
    }

    /// <summary>
    /// Fails when the tool is null, does no AOE damage, or has a radius below FUtil.Epsilon.
    /// </summary>
    public bool Start(FItemType tool, float duration)
    {
        if (tool == null || tool.DoesAOEDamage == false || tool.DamageAOERadius < FUtil.Epsilon)
        {
            mResult = Results.Failure;
            return false;
        }
        mToolType = tool;
        mDuration = duration;
        mTimeElapsed = 0f;
        return true;
    }
    public override void Update(float deltaTime)
    {
        // Checked before IsComplete, so the aura ends with its unit in any case.
        if (mUnit.Alive == false || mUnit.Dying == true)
        {
            mResult = Results.Success;
            return;
        }
        if (IsComplete == true)
        {
            return;
        }

        mTimeElapsed += deltaTime;
        if (mDuration > FUtil.Epsilon && mTimeElapsed > mDuration)
        {
            mResult = Results.Success;
            // The expired aura kills its own unit.
            mUnit.AI.DoDeath(mUnit.Position);
            return;
        }

        // For example, a radius of 4 at scale 1.5 covers 6.
        float radius = mToolType.DamageAOERadius * mScale;
        // Holds one bit per squad tracked before this frame. Squads appended below lie past its
        // end, so they are not checked for exit until the next frame.
        BitArray foundArray = new BitArray(mSquadsInArea.Count, false);
        List<FSquad> squadList = new List<FSquad>();
        FApp.World.GetSquadsInArea(ref squadList, mUnit.Position, radius, true, mUnit.PlayerID, false);
        for (int a = 0; a < squadList.Count; a++)
        {
            FSquad item = squadList[a];
            bool found = false;
            int squadIndex = mSquadsInArea.IndexOf(item);
            if (squadIndex >= 0 && squadIndex < foundArray.Count)
            {
                // The squad is not new
                found = true;
                foundArray[squadIndex] = true;
            }
            if (found == false)
            {
                SquadEnteredDamageArea(item, mUnit);
                mSquadsInArea.Add(item);
            }
        }
        // Find squads which are no longer in the radius
        for (int a = foundArray.Count - 1; a >= 0; a--)
        {
            if (foundArray[a] == true)
            {
                continue;
            }
            SquadExitedDamageArea(mSquadsInArea[a]);
            mSquadsInArea.RemoveAt(a);
        }
    }

    protected void SquadEnteredDamageArea(FSquad squad, FUnit attacker)
    {
        List<FSquad> squadList = new List<FSquad>();
        squadList.Add(squad);
        // The tool is applied once on entry, scaled by 1 plus the unit's berzerk multiplier.
        FApp.World.ApplyTool(mToolType, null, squadList, mUnit.Player, attacker, attacker.Position, 1f + mUnit.BerzerkMultiplier(mToolType));
        if (squad.Units.Count <= 0)
        {
            return;
        }
        if (mToolType.DoesDOT == true || mToolType.DoesRoot == true)
        {
            for (int a = 0; a < squad.Units.Count; a++)
            {
                FUnit unit = squad.Units[a].Unit;
                FUnitActionDOT dot = unit.AI.GetActionByType(FUnitAction.Types.DOT) as FUnitActionDOT;
                if (dot != null)
                {
                    // Duration is held at -1 while the squad stays inside.
                    dot.SetRemainingDuration(-1f);
                }
                FUnitActionRoot root = unit.AI.GetActionByType(FUnitAction.Types.Root) as FUnitActionRoot;
                if (root != null)
                {
                    root.SetRemainingDuration(-1f);
                }
            }
        }
    }
    protected void SquadExitedDamageArea(FSquad squad)
    {
        if (mToolType.DoesDOT == true || mToolType.DoesRoot == true)
        {
            for (int a = 0; a < squad.Units.Count; a++)
            {
                FUnit unit = squad.Units[a].Unit;
                FUnitActionDOT dot = unit.AI.GetActionByType(FUnitAction.Types.DOT) as FUnitActionDOT;
                if (dot != null)
                {
                    // Leaving restores the tool's full DOT and root durations.
                    dot.SetRemainingDuration(mToolType.DOTDuration);
                }
                FUnitActionRoot root = unit.AI.GetActionByType(FUnitAction.Types.Root) as FUnitActionRoot;
                if (root != null)
                {
                    root.SetRemainingDuration(mToolType.RootDuration);
                }
            }
        }
    }
}
