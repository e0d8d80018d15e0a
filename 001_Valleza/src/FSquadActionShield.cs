/// <summary>
/// Raises the shields of the units that have the power, beside the squad's other actions; ends
/// when the last shield is down.
/// </summary>
public class FSquadActionShield : FSquadAction
{
    protected string mPowerName;

    public override bool RequiresControl { get { return false; } }

    public FSquadActionShield() : base(FSquadAction.Types.Shield) { }

    public void Initialize(FSquad squad, string powerName)
    {
        base.Initialize(squad);
        // An empty or invalid power name falls back to the Shield action's name.
        mPowerName = FUtil.Valid(powerName) ? powerName : FPowerEntry.Actions.Shield.ToString();
    }

    public override bool Start()
    {
        if (base.Start() == false)
        {
            return false;
        }
        bool raised = false;
        for (int i = 0; i < mSquad.Units.Count; ++i)
        {
            FUnit unit = mSquad.Units[i].Unit;
            FPowerEntry power;
            FItemType tool = unit.GetTool(mPowerName, null, out power);
            if (tool != null)
            {
                // The non-short-circuit |= makes every unit with the tool raise its shield, and it
                // stays true once any one has.
                raised |= unit.AI.DoRaiseShield(mCommandID, mID, mPowerName, tool);
            }
        }
        // With no shield raised, the action stays inactive and Start returns false.
        mActive = raised;
        return raised;
    }

    public override void Update(float deltaTime)
    {
        // There is no pause check, so shields are watched even while paused.
        if (!mActive || IsComplete)
        {
            return;
        }
        for (int i = 0; i < mSquad.Units.Count; ++i)
        {
            FUnitAction shield = mSquad.Units[i].Unit.AI.GetActionByType(FUnitAction.Types.Shield);
            // A single shield still tagged with this action's ID keeps the action running.
            if (shield != null && shield.SquadActionID == mID)
            {
                return;
            }
        }
        mResult = Results.Success;
    }
}
