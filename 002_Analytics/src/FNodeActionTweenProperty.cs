/// <summary>
/// Moves a named property of the node over a duration with an easing curve, by a GoKit tween that
/// the action runs itself.
/// </summary>
public abstract class FNodeActionTweenProperty : FNodeAction
{
	protected float mDuration;
	protected GoEaseType mEaseType;
	protected GoTween mTween;

	protected FNodeActionTweenProperty(float duration, GoEaseType easeType)
	{
		mDuration = duration;
		mEaseType = easeType;
	}

	protected abstract GoTweenConfig CreateConfig();

	public override void Start(FNode node)
	{
		base.Start(node);
		mTween = new GoTween(node, mDuration, CreateConfig().setEaseType(mEaseType));
	}

	public override bool Update(float deltaTime)
	{
		return mTween.update(deltaTime);
	}
}
