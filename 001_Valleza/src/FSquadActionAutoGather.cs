/*
 * Periodically generates loot for the squad's player for as long as the action runs. Initialize
 * marks it persistent. Start validates the loot table and period, stores them and enters Gather,
 * which activates the action and loads a full countdown. Each active, unpaused Update subtracts
 * the frame time. When the countdown reaches zero, it calls GenerateLoot with the stored table and
 * restarts the countdown. No result is ever set, so the action never completes on its own.
 */
using UnityEngine;

public class FSquadActionAutoGather : FSquadAction
{
    public enum States
    {
        None,
        Idle,
        Gather,
    }

    //protected ===========================================

    protected string mLootTable = string.Empty;

    /// <summary>
    /// Interval between loot rolls, in the same unit as Update's deltaTime; a larger value means
    /// less frequent loot.
    /// </summary>
    protected float mFrequency;
    protected FSquadActionAutoGather.States mState;
    protected float mTimer = -1.0f;


    //public ==============================================

    public FSquadActionAutoGather() : base(FSquadAction.Types.AutoGather)
    {
        
    }

    public override void Initialize(FSquad squad)
    {
        base.Initialize(squad);

        mPersistent = true;
    }
    /// <summary>
    /// Returns false and leaves the state untouched if the base check fails, FUtil.Valid rejects
    /// the table, or frequency is zero or negative.
    /// </summary>
    public bool Start(string lootTable, int frequency)
    {
        if (!base.Start()) { return false; }
        if (!FUtil.Valid(lootTable)) { return false; }
        if (frequency <= 0) { return false; }

        mLootTable = lootTable;
        mFrequency = frequency;

        SetState(FSquadActionAutoGather.States.Gather);

        return true;
    }


    //protected ===========================================

    protected void SetState(FSquadActionAutoGather.States newState)
    {
        switch (newState)
        {
            case FSquadActionAutoGather.States.Idle:
                {                    
                    break;
                }
            case FSquadActionAutoGather.States.Gather:
                {
                    mActive = true;

                    ResetTimer();
                    
                    break;
                }
        }

        mState = newState;
    }

    protected void ResetTimer()
    {
        mTimer = mFrequency;
    }


    //public ==============================================

    public override void Update(float deltaTime)
    {
        if (!mActive) { return; }
        
        if (mPaused) { return; }

        switch (mState)
        {
            case FSquadActionAutoGather.States.Idle:
                {
                    break;
                }
            case FSquadActionAutoGather.States.Gather:
                {
                    // Overshoot is discarded rather than carried over: with a period of 5 and
                    // frames of 2, the timer goes 5, 3, 1, -1, so loot fires every 6 time units.
                    mTimer -= deltaTime;
                    if (mTimer <= 0.0f)
                    {
                        mSquad.GenerateLoot(mLootTable, mSquad.Player, null);

                        // Resets the timer
                        ResetTimer();
                    }
                    break;
                }
        }
    }
}
