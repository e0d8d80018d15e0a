/// <summary>
/// Moves a float property of the node to a value.
/// </summary>
public class FNodeActionTweenPropertyToFloat : FNodeActionTweenProperty
{
	protected string mProperty;
	protected float mTo;

	public FNodeActionTweenPropertyToFloat(float duration, string property, float to, GoEaseType easeType = GoEaseType.Linear) : base(duration, easeType)
	{
		mProperty = property;
		mTo = to;
	}

	protected override GoTweenConfig CreateConfig()
	{
		return new GoTweenConfig().floatProp(mProperty, mTo);
	}
}
