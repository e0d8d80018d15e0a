using UnityEngine;

/// <summary>
/// Moves a Vector2 property of the node to a value.
/// </summary>
public class FNodeActionTweenPropertyToVector2 : FNodeActionTweenProperty
{
	protected string mProperty;
	protected Vector2 mTo;

	public FNodeActionTweenPropertyToVector2(float duration, string property, Vector2 to, GoEaseType easeType = GoEaseType.Linear) : base(duration, easeType)
	{
		mProperty = property;
		mTo = to;
	}

	protected override GoTweenConfig CreateConfig()
	{
		return new GoTweenConfig().vector2Prop(mProperty, mTo);
	}
}
