// Stand-in for GoKit's AbstractGoTween: something that runs over time, a frame at a time, and
// tells its completion handler when it is done.
using System;

public abstract class AbstractGoTween
{
	protected float elapsed;
	protected Action<AbstractGoTween> onCompleteHandler;

	public bool isComplete { get; protected set; }

	public float elapsedTime {
		get { return elapsed; }
	}

	/// <summary>The whole running time, every iteration included.</summary>
	public abstract float totalDuration { get; }

	/// <summary>Moves on by deltaTime; true once complete.</summary>
	public bool update (float deltaTime)
	{
		if (isComplete) {
			return true;
		}
		elapsed = Math.Min (elapsed + deltaTime, totalDuration);
		apply (elapsed);
		if (elapsed >= totalDuration) {
			isComplete = true;
			if (onCompleteHandler != null) {
				onCompleteHandler (this);
			}
		}
		return isComplete;
	}

	protected abstract void apply (float time);
}
