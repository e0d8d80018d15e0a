/// <summary>
/// What a squad does with no orders: every SearchTimeout seconds (give or take half the
/// variance) it looks for a squad to heal, an enemy to attack, then something to collect, and
/// a squad that can do none of these wanders. A quick idle looks at once.
/// </summary>
public class FSquadActionIdle : FSquadAction
{
    protected float mSearchTimer;

    public FSquadActionIdle() : base(FSquadAction.Types.Idle) { }

    public bool Start(bool quickIdle)
    {
        if (base.Start() == false)
        {
            return false;
        }
        mSearchTimer = quickIdle ? 0f : NextSearchTime();
        mActive = true;
        return true;
    }

    protected float NextSearchTime()
    {
        float variance = mSquad.Type.SearchTimeoutVariance * 0.5f;
        return mSquad.Type.SearchTimeout + FApp.World.Random.RangeFloat(-variance, variance);
    }

    public override void Update(float deltaTime)
    {
        if (!mActive || mPaused || IsComplete)
        {
            return;
        }
        mSearchTimer -= deltaTime;
        if (mSearchTimer > 0f)
        {
            return;
        }
        mSearchTimer = NextSearchTime();

        // Each of these replaces this action when it starts one of its own.
        if (mSquad.HealTimer <= 0f && mSquadAI.DoAutoHeal())
        {
            return;
        }
        if (mSquad.CanAttack() && mSquadAI.DoSearchAutoAttack())
        {
            return;
        }
        if (mSquad.CanCollect(null) && mSquadAI.DoAutoCollect())
        {
            return;
        }
        if (!mSquad.CanAttack() && mSquad.CanWander())
        {
            mSquadAI.DoAutoWander();
        }
    }
}
