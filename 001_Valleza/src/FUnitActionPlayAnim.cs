/// <summary>
/// Plays one animation: for the duration when one is given, else until the animation's end tag.
/// With holdOrLoopAtEnd and no duration it keeps going until replaced.
/// </summary>
public class FUnitActionPlayAnim : FUnitAction
{
    protected float mRemainingDuration;
    protected bool mHoldOrLoopAtEnd;
    protected bool mPlaying;

    public FUnitActionPlayAnim() : base(FUnitAction.Types.PlayAnim) { }

    public bool Start(float duration, int animID, bool holdOrLoopAtEnd, float animSpeedMultiplier)
    {
        return Start(duration, FAnimDefManager.GetAnimTypeName(animID), holdOrLoopAtEnd, animSpeedMultiplier);
    }

    public bool Start(float duration, string animName, bool holdOrLoopAtEnd, float animSpeedMultiplier)
    {
        if (base.Start() == false)
        {
            return false;
        }
        mRemainingDuration = duration;
        mHoldOrLoopAtEnd = holdOrLoopAtEnd;
        mAnimationSpeed = animSpeedMultiplier;
        mPlaying = mUnit.PlayAnimation(animName, mUnit.GetAnimationSpeed() * animSpeedMultiplier, mID, true);
        // Without the animation and without a duration there is nothing to wait for.
        if (!mPlaying && duration <= 0f && !holdOrLoopAtEnd)
        {
            mResult = Results.Success;
        }
        mActive = true;
        return true;
    }

    public override void Update(float deltaTime)
    {
        if (mPaused || IsComplete || mRemainingDuration <= 0f)
        {
            return;
        }
        mRemainingDuration -= deltaTime;
        if (mRemainingDuration <= 0f)
        {
            mResult = Results.Success;
        }
    }

    public override bool ProcessEndTag()
    {
        if (mRemainingDuration <= 0f && !mHoldOrLoopAtEnd)
        {
            mResult = Results.Success;
        }
        return true;
    }
}
