/// <summary>
/// Stands and plays the idle animation until another action replaces it.
/// </summary>
public class FUnitActionIdle : FUnitAction
{
    public FUnitActionIdle() : base(FUnitAction.Types.Idle) { }

    public override bool Start()
    {
        if (base.Start() == false)
        {
            return false;
        }
        mUnit.PlayAnimation("Idle", mUnit.GetAnimationSpeed(), mID, false);
        mActive = true;
        return true;
    }
}
