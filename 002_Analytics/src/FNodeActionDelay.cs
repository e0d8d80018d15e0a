/// <summary>
/// Waits a number of seconds.
/// </summary>
public class FNodeActionDelay : FNodeAction
{
	protected float mDuration;
	protected float mElapsed;

	public FNodeActionDelay(float duration)
	{
		mDuration = duration;
	}

	public override void Start(FNode node)
	{
		base.Start(node);
		mElapsed = 0;
	}

	public override bool Update(float deltaTime)
	{
		mElapsed += deltaTime;
		// Done once the summed frame times reach the duration, so with 0.4-second frames and 1.0
		// seconds, on the third update.
		return mElapsed >= mDuration;
	}
}
