// Stand-in for GoKit's GoTweenFlow: tweens that each start at their own time on one timeline.
using System;
using System.Collections.Generic;

public class GoTweenFlow : AbstractGoTween
{
	private readonly List<KeyValuePair<float, AbstractGoTween>> items = new List<KeyValuePair<float, AbstractGoTween>> ();

	public override float totalDuration {
		get {
			float end = 0f;
			foreach (KeyValuePair<float, AbstractGoTween> item in items) {
				end = Math.Max (end, item.Key + item.Value.totalDuration);
			}
			return end;
		}
	}

	public GoTweenFlow insert (float startTime, AbstractGoTween tween)
	{
		items.Add (new KeyValuePair<float, AbstractGoTween> (startTime, tween));
		return this;
	}

	public void play ()
	{
		Go.addTween (this);
	}

	/// <summary>Each tween that has begun is brought to the flow's time, less its start.</summary>
	protected override void apply (float time)
	{
		foreach (KeyValuePair<float, AbstractGoTween> item in items) {
			if (time >= item.Key && !item.Value.isComplete) {
				item.Value.update (time - item.Key - item.Value.elapsedTime);
			}
		}
	}
}
