/// <summary>
/// Moves a float property of the node by an amount from where it is when the action begins.
/// </summary>
public class FNodeActionTweenPropertyByFloat : FNodeActionTweenProperty
{
	protected string mProperty;
	protected float mBy;

	public FNodeActionTweenPropertyByFloat(float duration, string property, float by, GoEaseType easeType = GoEaseType.Linear) : base(duration, easeType)
	{
		mProperty = property;
		mBy = by;
	}

	protected override GoTweenConfig CreateConfig()
	{
		return new GoTweenConfig().floatProp(mProperty, mBy, true);
	}
}
