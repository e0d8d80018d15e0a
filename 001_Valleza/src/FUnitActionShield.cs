/// <summary>
/// Raises the unit's shield for the tool's duration, beside its other actions: while it is up the
/// unit takes its damage less the tool's ShieldAmount share.
/// </summary>
public class FUnitActionShield : FUnitAction
{
    protected string mPowerName;
    protected FItemType mTool;
    protected float mRemainingDuration;

    public float DamageReduction { get { return mTool != null ? UnityEngine.Mathf.Clamp01(mTool.ShieldAmount) : 0f; } }
    public override FItemType Tool { get { return mTool; } }

    public FUnitActionShield(string powerName, FItemType tool) : base(FUnitAction.Types.Shield)
    {
        mPowerName = powerName;
        mTool = tool;
        mPersistent = true;
    }

    public override bool Start()
    {
        if (base.Start() == false || mTool == null)
        {
            return false;
        }
        mRemainingDuration = mTool.Duration;
        mUnit.PlayAnimation("Shield", mUnit.GetAnimationSpeed(), mID, true);
        mActive = true;
        return true;
    }

    public override void Update(float deltaTime)
    {
        if (mPaused || IsComplete)
        {
            return;
        }
        mRemainingDuration -= deltaTime;
        if (mRemainingDuration <= 0f || !mUnit.Alive || mUnit.Dying)
        {
            mResult = Results.Success;
        }
    }
}
