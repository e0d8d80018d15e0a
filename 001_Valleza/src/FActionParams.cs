/// <summary>
/// The settings a unit action was started with: which of the unit's powers it uses.
/// </summary>
public class FActionParams
{
    public string AttackPowerName = string.Empty;

    public FActionParams(string attackPowerName)
    {
        AttackPowerName = attackPowerName;
    }
}
