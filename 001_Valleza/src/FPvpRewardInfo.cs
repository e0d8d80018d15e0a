/// <summary>
/// One reward of a raid: what it is for ("Resource", "Medals" or "Recipe"), and the resource and
/// amount given.
/// </summary>
public class FPvpRewardInfo
{
	public string RewardDescription { get; protected set; }

	public string ResourceName { get; protected set; }

	public int ResourceAmount { get; protected set; }
}
