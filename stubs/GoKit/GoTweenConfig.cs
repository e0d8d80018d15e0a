// Stand-in for GoKit's GoTweenConfig: the properties a tween drives, with their end values, and
// its iterations, easing and completion handler.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig
{
	public class TweenProperty
	{
		public string name;
		public object endValue;
		public bool isRelative;
	}

	public List<TweenProperty> properties = new List<TweenProperty> ();
	public int iterations = 1;
	public GoLoopType loopType = GoLoopType.RestartFromBeginning;
	public GoEaseType easeType = GoEaseType.Linear;
	public Action<AbstractGoTween> onCompleteHandler;

	public GoTweenConfig floatProp (string propertyName, float endValue, bool isRelative = false)
	{
		return addProperty (propertyName, endValue, isRelative);
	}

	public GoTweenConfig colorProp (string propertyName, Color endValue, bool isRelative = false)
	{
		return addProperty (propertyName, endValue, isRelative);
	}

	public GoTweenConfig vector2Prop (string propertyName, Vector2 endValue, bool isRelative = false)
	{
		return addProperty (propertyName, endValue, isRelative);
	}

	/// <summary>
	/// A count of -1 makes totalDuration negative here, so the tween completes on its first update,
	/// whereas GoKit treats -1 as repeating forever.
	/// </summary>
	public GoTweenConfig setIterations (int iterations, GoLoopType loopType)
	{
		this.iterations = iterations;
		this.loopType = loopType;
		return this;
	}

	public GoTweenConfig setEaseType (GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	public GoTweenConfig onComplete (Action<AbstractGoTween> handler)
	{
		onCompleteHandler = handler;
		return this;
	}

	private GoTweenConfig addProperty (string propertyName, object endValue, bool isRelative)
	{
		properties.Add (new TweenProperty { name = propertyName, endValue = endValue, isRelative = isRelative });
		return this;
	}
}
