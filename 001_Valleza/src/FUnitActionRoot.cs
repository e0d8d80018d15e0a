/// <summary>
/// Holds the unit in place for a time; unstoppable, so it takes no other order meanwhile. A
/// remaining duration of -1 holds it until it is set again.
/// </summary>
public class FUnitActionRoot : FUnitAction
{
    protected float mRemainingDuration;

    public override bool Stoppable { get { return false; } }

    public FUnitActionRoot() : base(FUnitAction.Types.Root) { }

    public bool Start(float duration)
    {
        if (base.Start() == false)
        {
            return false;
        }
        mRemainingDuration = duration;
        mUnit.PlayAnimation("Idle", mUnit.GetAnimationSpeed(), mID, false);
        mActive = true;
        return true;
    }

    public void SetRemainingDuration(float duration)
    {
        mRemainingDuration = duration;
    }

    public override void Update(float deltaTime)
    {
        if (mPaused || IsComplete || mRemainingDuration < 0f)
        {
            return;
        }
        mRemainingDuration -= deltaTime;
        if (mRemainingDuration <= 0f)
        {
            mResult = Results.Success;
        }
    }
}
