/// <summary>
/// The standing work of a farm or collection site: while squads collect from it, its units play
/// their work animation, and their idle one otherwise. It runs for the site's whole life.
/// </summary>
public class FSquadActionFarm : FSquadAction
{
    protected bool mWorking;

    public override bool RequiresControl { get { return false; } }

    public FSquadActionFarm() : base(FSquadAction.Types.Farm) { }

    public override void Initialize(FSquad squad)
    {
        base.Initialize(squad);
        mPersistent = true;
    }

    public override bool Start()
    {
        if (base.Start() == false)
        {
            return false;
        }
        mActive = true;
        return true;
    }

    public override void Update(float deltaTime)
    {
        if (!mActive || mPaused)
        {
            return;
        }
        bool working = FApp.World.IsSquadCollectedFrom(mSquad);
        if (working == mWorking)
        {
            return;
        }
        mWorking = working;
        for (int i = 0; i < mSquad.Units.Count; ++i)
        {
            FUnit unit = mSquad.Units[i].Unit;
            unit.PlayAnimation(working ? "Work" : "Idle", unit.GetAnimationSpeed(), -1, false);
        }
    }
}
