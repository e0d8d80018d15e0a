/*
 * Base class for the actions FUnitAI runs. It holds the ID, command and squad tags, result and
 * pause state, plus virtual hooks for starting, updating and handling animation tags. An action
 * runs while its result is None; setting Success or Failure makes IsComplete true, after which
 * FUnitAI releases and removes it. Subclasses pass their type to the constructor and may set
 * mPersistent or override Stoppable and the tag handlers.
 */
using UnityEngine;

public class FUnitAction
{
    /// <summary>
    /// None means still running; either other value marks the action complete.
    /// </summary>
    public enum Results
    {
        None,
        Success,
        Failure,
    };
    public enum Types
    {
        None,
        Idle,
        Move,
        Work,
        Death,
        Projectile,
        Stun,
        Shield,
        PlayAnim,
        DOT,        // Damage over time
        AOE,        //Area of effect damage
        Birth,
        Root,
        Orb,
    };
    public enum MoveTypes
    {
        Walk,
        Run,
        Charge,
    };

    /// <summary>
    /// Shared by all actions; each Initialize takes the next value, which lets animation tags be
    /// routed to one action by ID.
    /// </summary>
    protected static int mNextID = 0;

    protected int mID = -1;
    public int ID { get { return mID; } }
    protected int mCommandID = -1;
    public int CommandID { get { return mCommandID; } set { mCommandID = value; } }
    protected bool mSquadAction = false;
    public bool SquadAction { get { return mSquadAction; } set { mSquadAction = value; } }
    protected int mSquadActionID = -1;
    public int SquadActionID { get { return mSquadActionID; } set { mSquadActionID = value; } }
    protected float mAnimationSpeed = 1f;
    public float AnimationSpeed { get { return mAnimationSpeed; } }

    protected Types mType;
    public Types Type { get { return mType; } }
    protected Results mResult;
    protected FUnit mUnit;
    public FUnit Unit { get { return mUnit; } }

    protected bool mActive = false;
    public bool IsComplete { get { return (mResult != Results.None); } }
    public bool IsSuccess { get { return (mResult == Results.Success); } }
    public bool IsFailed { get { return (mResult == Results.Failure); } }
    public bool IsActive { get { return mActive; } }
    protected bool mPaused = false;
    public bool IsPaused { get { return mPaused; } }
    protected bool mPersistent = false;
    public bool Persistent { get { return mPersistent; } }

    /// <summary>
    /// FUnitAI.CanStopActions refuses to replace any non-persistent action that returns false here.
    /// </summary>
    public virtual bool Stoppable { get { return true; } }

    protected FActionParams mActionParams = null; // This is the action settings that were used to initialize the action
    public FActionParams ActionParams { get { return mActionParams; } set { mActionParams = value; } }

    public string Name { get { return mType.ToString(); } }
    public string LogName { get { return mType.ToString() + mID.ToString(); } }

    public virtual FUnit Target { get { return null; } }
    public virtual Vector3 TargetPosition { get { return Vector3.zero; } }
    public virtual FItemType Tool { get { return null; } }

    public FUnitAction(Types type) { mType = type; }

    /// <summary>
    /// Must run before Start. It gives the object a fresh ID and default tags; callers set command
    /// and squad fields afterwards.
    /// </summary>
    public virtual void Initialize(FUnit unit)
    {
        mID = mNextID;
        mCommandID = -1;
        mSquadAction = false;
        mSquadActionID = -1;
        mNextID++;
        mResult = Results.None;
        mActive = false;
        mPaused = false;
        mAnimationSpeed = 1f;
        mUnit = unit;
        mActionParams = null;
    }
    public virtual void Release() { }
    
    /// <summary>
    /// The Conditional attribute drops every call to Log at compile time unless a FALSE symbol is
    /// defined.
    /// </summary>
    [System.Diagnostics.Conditional("FALSE")]
    public virtual void Log(string text) { }

    public virtual bool Start() { return true; }
    public virtual void Update(float deltaTime) { }
    /// <summary>
    /// Accepts any non-null tag while a unit is bound, so under FUnitAI's first-match routing the
    /// first action in the list usually consumes it.
    /// </summary>
    public virtual bool ProcessSoundTag(FAnimTagSound tag)
    {
        if (tag == null || mUnit == null)
        {
            return false;
        }
        FApp.SoundManager.PlaySoundSetAtPoint(tag.SoundSetName, mUnit.Position, 1f, 1f, false, true);
        return true;
    }
    public virtual bool ProcessAttackTag() { return false; }
    public virtual bool ProcessDataTag(FAnimTagData tag) { return false; }
    public virtual bool ProcessEndTag() { return false; }
    public virtual bool ProcessLoopTag() { return false; }
    public virtual bool ProcessFadeOutTag() { return false; }
    public virtual bool FinishAfterCurrentAction() { return false; }
    public virtual void DoPause() { mPaused = true; }
    public virtual void DoUnpause() { mPaused = false; }
}
