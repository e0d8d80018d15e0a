using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bar over a background that fills from the left to a percentage. The foreground takes the
/// colour of its colour points at that percentage; the midground shows the last value and falls
/// back to the new one, so a loss can be seen.
/// </summary>
public class FUIProgressBar : FNode
{
	public const float cMidgroundFallTime = 0.5f;

	protected FSlicedSprite mBackground;

	protected FSlicedSprite mMidground;

	protected FSlicedSprite mForeground;

	protected Vector2 mForegroundSize;

	protected SortedList<float, Color> mMidgroundPoints = new SortedList<float, Color> ();

	protected SortedList<float, Color> mForegroundPoints = new SortedList<float, Color> ();

	protected float mPercentage;

	protected float mMidgroundPercentage;

	public FUIProgressBar (string name)
		: base (name)
	{
	}

	public void SetData (string background, Vector2 backgroundSize, string midground, Vector2 midgroundSize, string foreground, Vector2 foregroundSize)
	{
		mForegroundSize = foregroundSize;
		mBackground = new FSlicedSprite (Name + "Background", background);
		mBackground.AddSimpleConstraint (backgroundSize);
		AddChild (mBackground);
		mMidground = new FSlicedSprite (Name + "Midground", midground);
		AddChild (mMidground);
		mForeground = new FSlicedSprite (Name + "Foreground", foreground);
		AddChild (mForeground);
		PlaceBars ();
	}

	public void AddMidgroundPoint (float percentage, Color color)
	{
		mMidgroundPoints [percentage] = color;
	}

	public void AddForegroundPoint (float percentage, Color color)
	{
		mForegroundPoints [percentage] = color;
	}

	/// <summary>
	/// Sets the fill; the midground falls to it over a moment unless the change is immediate, or a
	/// gain.
	/// </summary>
	public void SetPercentage (float percentage, bool immediate)
	{
		percentage = Mathf.Clamp01 (percentage);
		if (percentage == mPercentage && !immediate) {
			return;
		}
		mPercentage = percentage;
		StopAllActions ();
		if (immediate || mPercentage > mMidgroundPercentage) {
			mMidgroundPercentage = mPercentage;
		} else {
			AddAction (new FNodeActionTweenPropertyToFloat (cMidgroundFallTime, "MidgroundPercentage", mPercentage, GoEaseType.Linear));
		}
		PlaceBars ();
	}

	/// <summary>
	/// Where the midground ends; the bar's action moves it.
	/// </summary>
	public float MidgroundPercentage
	{
		get { return mMidgroundPercentage; }
		set {
			mMidgroundPercentage = value;
			PlaceBars ();
		}
	}

	protected void PlaceBars ()
	{
		if (mForeground == null) {
			return;
		}
		Place (mMidground, mMidgroundPercentage, mMidgroundPoints);
		Place (mForeground, mPercentage, mForegroundPoints);
	}

	protected void Place (FSlicedSprite bar, float percentage, SortedList<float, Color> points)
	{
		bar.RemoveConstraints ();
		bar.AddSimpleConstraintX (mForegroundSize.x * percentage, null, Sides.Left, Sides.Left, (Width - mForegroundSize.x) / 2);
		bar.AddSimpleConstraintY (mForegroundSize.y, null, Sides.Middle, Sides.Middle, 0);
		bar.Visible = percentage > 0;
		bar.Color = ColorAt (percentage, points);
		bar.HandleResize ();
	}

	/// <summary>
	/// The colour between the points either side of the percentage; past the last point, its colour.
	/// </summary>
	protected static Color ColorAt (float percentage, SortedList<float, Color> points)
	{
		if (points.Count == 0) {
			return Color.white;
		}
		for (int i = 0; i < points.Count; i++) {
			if (percentage <= points.Keys [i]) {
				if (i == 0) {
					return points.Values [0];
				}
				float t = (percentage - points.Keys [i - 1]) / (points.Keys [i] - points.Keys [i - 1]);
				return Color.Lerp (points.Values [i - 1], points.Values [i], t);
			}
		}
		return points.Values [points.Count - 1];
	}

	public override void HandleResize ()
	{
		base.HandleResize ();
		PlaceBars ();
	}
}
