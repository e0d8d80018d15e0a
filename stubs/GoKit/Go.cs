// Stand-in for GoKit's Go: the runner that advances every added tween on each frame of the engine.
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
	private static Go instance;

	private readonly List<AbstractGoTween> tweens = new List<AbstractGoTween> ();

	private static Go runner {
		get {
			if (!instance) {
				instance = new GameObject ("GoKit").AddComponent<Go> ();
			}
			return instance;
		}
	}

	public static GoTween to (object target, float duration, GoTweenConfig config)
	{
		GoTween tween = new GoTween (target, duration, config);
		addTween (tween);
		return tween;
	}

	public static void addTween (AbstractGoTween tween)
	{
		if (!runner.tweens.Contains (tween)) {
			runner.tweens.Add (tween);
		}
	}

	public static void killAllTweensWithTarget (object target)
	{
		runner.tweens.RemoveAll (tween => tween is GoTween && ((GoTween)tween).target == target);
	}

	void Update ()
	{
		foreach (AbstractGoTween tween in tweens.ToArray ()) {
			// Every tween here advances by Time.deltaTime in Update, whereas GoKit also lets a
			// tween run on other update types.
			if (tween.update (Time.deltaTime)) {
				tweens.Remove (tween);
			}
		}
	}
}
