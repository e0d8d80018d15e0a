/// <summary>
/// Plays the unit's "Birth" animation tagged with this action's ID, cannot be stopped, and succeeds
/// once an end tag reaches it.
/// </summary>
public class FUnitActionBirth : FUnitAction
{
    public override bool Stoppable { get { return false; } }

    public FUnitActionBirth() : base(FUnitAction.Types.Birth) { }

    public override bool Start()
    {
        if (base.Start() == false)
        {
            return false;
        }

        if (mUnit.PlayAnimation("Birth", mUnit.GetAnimationSpeed(), mID, true) == false)
        {
            return false;
        }

        mActive = true;
        return true;
    }

    public override bool ProcessEndTag()
    {
        mResult = Results.Success;
        return true;
    }
}
