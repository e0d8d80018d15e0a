using UnityEngine;

public static class FColorExtensions
{
	/// <summary>The same colour with its alpha multiplied by the given alpha.</summary>
	public static Color CloneWithMultipliedAlpha(this Color color, float alpha)
	{
		return new Color(color.r, color.g, color.b, color.a * alpha);
	}
}
