/*
 * Base class for squad-level actions. It holds the action's kind, its outcome, the owning squad
 * and that squad's AI, plus active, paused and persistence flags. Initialize must run before
 * Start: it binds the squad, clears the result and flags, and takes a fresh ID from a static
 * counter shared by every action. The base Start only checks that the squad exists and is alive;
 * subclasses override it to begin their work. An action counts as complete once mResult leaves
 * None, and the base never sets it. UnitActionsDone ties unit control actions back to this action
 * by matching their SquadActionID against this ID.
 */
using UnityEngine;

public class FSquadAction
{
    public enum Types
    {
        None = 0,
        Idle,
        Move,
        Work,
        Train,
        AutoGather,
        Farm,
        Catapult,
        Charge,
        Stun,
        Shield,
        SuperShot,
        PlayAnim,
        Collect,
        CollectionSite,
        Bird
    }

    /// <summary>
    /// None means the action is still running; IsComplete becomes true once a subclass sets Success
    /// or Failure.
    /// </summary>
    public enum Results
    {
        None = 0,
        Success,
        Failure
    }
    
    public enum MoveTypes
    {
        Walk = 0,
        Run,
        Charge
    }

    /// <summary>
    /// Initial value of mTargetMarkerHeight for every action.
    /// </summary>
    private const float cDefaultTargetMarkerHeight = 2.5f;
    /// <summary>
    /// Shared by all instances of every subclass: each Initialize takes the current value and
    /// increments it, so IDs start at 0 and rise by one in order of initialization.
    /// </summary>
    protected static int mNextID = 0;

    protected FSquadAction.Types mType = FSquadAction.Types.None;
    protected FSquadAction.Results mResult = FSquadAction.Results.None;
    protected FSquad mSquad = null;
    protected FSquadAI mSquadAI = null;
    
    /// <summary>
    /// Stays -1 until Initialize runs; unit actions are matched to this action through this value.
    /// </summary>
    protected int mID = -1;
    protected int mCommandID = -1;
    protected int mSquadCommandID = -1;
    /// <summary>
    /// Set true by the AutoGather and Bird subclasses in their Initialize; Bird also sets
    /// mPostGamePersistent.
    /// </summary>
    protected bool mPersistent = false;
    protected bool mPostGamePersistent = false;
    protected bool mActive = false;
    protected bool mPaused = false;
    
    protected GameObject mTargetMarker = null;
    protected float mTargetMarkerHeight = cDefaultTargetMarkerHeight;


    public FSquadAction(FSquadAction.Types type)
    {
        mType = type;
    }

    /// <summary>
    /// Maps each squad move type to the unit move type with the same name; Walk is returned for any
    /// value that no case matches, such as an integer cast outside the enum.
    /// </summary>
    public static FUnitAction.MoveTypes ConvertSquadMoveTypeToUnitMoveType(FSquadAction.MoveTypes squadMoveType)
    {
        FUnitAction.MoveTypes unitMoveType = FUnitAction.MoveTypes.Walk;

        switch (squadMoveType)
        {
            case FSquadAction.MoveTypes.Walk: unitMoveType = FUnitAction.MoveTypes.Walk; break;
            case FSquadAction.MoveTypes.Run: unitMoveType = FUnitAction.MoveTypes.Run; break;
            case FSquadAction.MoveTypes.Charge: unitMoveType = FUnitAction.MoveTypes.Charge; break;
        }

        return unitMoveType;
    }
    /// <summary>
    /// The inverse of the mapping above, also falling back to Walk for unmatched values.
    /// </summary>
    public static FSquadAction.MoveTypes ConvertUnitMoveTypeToSquadMoveType(FUnitAction.MoveTypes unitMoveType)
    {
        FSquadAction.MoveTypes squadMoveType = FSquadAction.MoveTypes.Walk;

        switch (unitMoveType)
        {
            case FUnitAction.MoveTypes.Walk: squadMoveType = FSquadAction.MoveTypes.Walk; break;
            case FUnitAction.MoveTypes.Run: squadMoveType = FSquadAction.MoveTypes.Run; break;
            case FUnitAction.MoveTypes.Charge: squadMoveType = FSquadAction.MoveTypes.Charge; break;
        }

        return squadMoveType;
    }

    //public ==============================================

    public string Name { get { return mType.ToString(); } }
    public int ID { get { return mID; } }
    /// <summary>
    /// For example, a Move action with ID 7 logs as "Move7".
    /// </summary>
    public string LogName { get { return Name + ID.ToString(); } }
    public int CommandID { get { return mCommandID; } set { mCommandID = value; } }
    public int SquadCommandID { get { return mSquadCommandID; } set { mSquadCommandID = value; } }
    public FSquadAction.Types Type { get { return mType; } }
    public FSquad Squad { get { return mSquad; } }

    public bool IsComplete { get { return mResult != Results.None; } }
    public bool IsSuccess { get { return mResult == Results.Success; } }
    public bool IsFailed { get { return mResult == Results.Failure; } }
    public bool IsActive { get { return mActive; } }
    public bool IsPaused { get { return mPaused; } }
    public bool Persistent { get { return mPersistent; } }
    public bool PostGamePersistent { get { return mPostGamePersistent; } }
    /// <summary>
    /// Base defaults that subclasses override: the base has no target, so TargetSquad is null and
    /// TargetPosition is (-1,-1,-1).
    /// </summary>
    public virtual bool Stoppable { get { return true; } }
    public virtual bool RequiresControl { get { return true; } }
    public virtual FSquad TargetSquad { get { return null; } }
    public virtual Vector3 TargetPosition { get { return new Vector3(-1.0f, -1.0f, -1.0f); } }
    public virtual bool PreventsDamageResponse { get { return false; } }
    public virtual void ChangeTarget(FSquad newTarget) { }
    public virtual bool QuickIdleAfterFinish { get { return false; } }

    /// <summary>
    /// Calling it again on the same instance gives a new ID and clears completion. mCommandID is
    /// reset but mSquadCommandID is not. The squad must be non-null because squad.AI is read.
    /// </summary>
    public virtual void Initialize(FSquad squad)
    {
        mID = FSquadAction.mNextID;
        mCommandID = -1;
        FSquadAction.mNextID++;
        mResult = Results.None;
        mActive = false;
        mPaused = false;
        mSquad = squad;
        mSquadAI = squad.AI;
    }
    public virtual FSquadAction HasAction(FSquadAction.Types t, bool countChild = true) { return null; }
    public virtual void Release() { }

    public virtual void Cancel() { }
    /// <summary>
    /// Overrides call this first and abort on false. Before Initialize, mSquad is null, so Start
    /// fails.
    /// </summary>
    public virtual bool Start()
    {
        if (mSquad == null) { return false; }
        if (mSquad.Dying || !mSquad.Alive) { return false; }

        return true;
    }
    public virtual void Update(float deltaTime) { }


    //protected ==========================================

    protected bool UnitActionsDone()
    {
        if (mSquad == null) { return true; }
        if (mSquad.Units == null) { return true; }

        for (int i = 0; i < mSquad.Units.Count; i++)
        {
            FUnit unit = mSquad.Units[i].Unit;
            if (unit == null) { continue; }

            // Only care about units that have a control action
            FUnitAction action = unit.AI.GetControlAction();
            if (action == null) { continue; }

            if (action.SquadActionID == mID)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Only sets the flag; subclass Update methods return early while it is set, so their timers
    /// stop counting.
    /// </summary>
    public void DoPause()
    {
        mPaused = true;
    }
    public void DoUnpause()
    {
        mPaused = false;
    }
}
