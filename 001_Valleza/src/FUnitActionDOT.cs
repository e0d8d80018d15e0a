/// <summary>
/// Damage over time from a tool: DOTDamage every second for DOTDuration seconds, beside the unit's
/// other actions. A remaining duration of -1 holds it on until it is set again.
/// </summary>
public class FUnitActionDOT : FUnitAction
{
    public const float cTickTime = 1f;

    protected FItemType mToolType;
    protected float mRemainingDuration;
    protected float mTickTimer;

    public FItemType ToolType { get { return mToolType; } }

    public FUnitActionDOT() : base(FUnitAction.Types.DOT)
    {
        mPersistent = true;
    }

    public bool Start(FItemType tool)
    {
        if (base.Start() == false || tool == null || tool.DoesDOT == false)
        {
            return false;
        }
        mToolType = tool;
        mRemainingDuration = tool.DOTDuration;
        mTickTimer = cTickTime;
        mActive = true;
        return true;
    }

    public void SetRemainingDuration(float duration)
    {
        mRemainingDuration = duration;
    }

    public override void Update(float deltaTime)
    {
        if (mPaused || IsComplete)
        {
            return;
        }
        if (!mUnit.Alive || mUnit.Dying)
        {
            mResult = Results.Success;
            return;
        }
        mTickTimer -= deltaTime;
        if (mTickTimer <= 0f)
        {
            mTickTimer += cTickTime;
            mUnit.TakeDamage(mToolType.DOTDamage, null);
        }
        if (mRemainingDuration < 0f)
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
