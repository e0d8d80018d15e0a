/// <summary>
/// Plays one animation on every unit of the squad; ends when they have all finished it.
/// </summary>
public class FSquadActionPlayAnim : FSquadAction
{
    public FSquadActionPlayAnim() : base(FSquadAction.Types.PlayAnim) { }

    public bool Start(float duration, string animName, bool holdOrLoopAtEnd)
    {
        if (base.Start() == false)
        {
            return false;
        }
        mSquad.DoUnitsPlayAnim(duration, animName, holdOrLoopAtEnd, 1f, mCommandID, mID);
        mActive = true;
        return true;
    }

    public override void Update(float deltaTime)
    {
        if (mActive && !mPaused && !IsComplete && UnitActionsDone())
        {
            mResult = Results.Success;
        }
    }
}
