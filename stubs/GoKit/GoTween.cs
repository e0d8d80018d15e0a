// Stand-in for GoKit's GoTween: moves named float, Color and Vector2 properties of its target from
// their values at the first frame to the config's end values, eased, over the duration.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class GoTween : AbstractGoTween
{
	public object target { get; private set; }
	public float duration { get; private set; }

	private readonly GoTweenConfig config;
	private List<object> startValues;

	public GoTween (object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		this.config = config;
		onCompleteHandler = config.onCompleteHandler;
	}

	public override float totalDuration {
		// An iteration count of -1 gives a negative total here, not GoKit's endless loop.
		get { return duration * config.iterations; }
	}

	protected override void apply (float time)
	{
		if (startValues == null) {
			startValues = new List<object> ();
			foreach (GoTweenConfig.TweenProperty property in config.properties) {
				startValues.Add (member (property.name).GetValue (target));
			}
		}
		int iteration = duration > 0f ? Math.Min ((int)(time / duration), config.iterations - 1) : 0;
		float t = duration > 0f ? Mathf.Clamp01 ((time - iteration * duration) / duration) : 1f;
		if (config.loopType == GoLoopType.PingPong && iteration % 2 == 1) {
			t = 1f - t;
		}
		t = ease (config.easeType, t);
		for (int i = 0; i < config.properties.Count; i++) {
			GoTweenConfig.TweenProperty property = config.properties [i];
			member (property.name).SetValue (target, interpolate (startValues [i], property.endValue, property.isRelative, t));
		}
	}

	private static object interpolate (object start, object end, bool isRelative, float t)
	{
		if (start is float) {
			float from = (float)start;
			float to = isRelative ? from + (float)end : (float)end;
			return from + (to - from) * t;
		}
		if (start is Color) {
			Color from = (Color)start;
			Color to = (Color)end;
			if (isRelative) {
				to = new Color (from.r + to.r, from.g + to.g, from.b + to.b, from.a + to.a);
			}
			return new Color (from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
		}
		// Any other type fails this cast here, while GoKit also tweens Vector3 and more.
		Vector2 fromV = (Vector2)start;
		Vector2 toV = isRelative ? fromV + (Vector2)end : (Vector2)end;
		return fromV + (toV - fromV) * t;
	}

	private PropertyInfo member (string name)
	{
		PropertyInfo property = target.GetType ().GetProperty (name, BindingFlags.Public | BindingFlags.Instance);
		if (property == null) {
			throw new ArgumentException ("no property " + name + " on " + target.GetType ().Name);
		}
		return property;
	}

	public static float ease (GoEaseType easeType, float t)
	{
		const float back = 1.70158f;
		switch (easeType) {
		case GoEaseType.SineInOut:
			return -0.5f * (Mathf.Cos (Mathf.PI * t) - 1f);
		case GoEaseType.BackIn:
			return t * t * ((back + 1f) * t - back);
		case GoEaseType.BackOut:
			t -= 1f;
			return t * t * ((back + 1f) * t + back) + 1f;
		case GoEaseType.QuartInOut:
			if (t < 0.5f) {
				return 8f * t * t * t * t;
			}
			t -= 1f;
			return 1f - 8f * t * t * t * t;
		default:
			return t;
		}
	}
}
