using UnityEngine;

/// <summary>
/// A colour at a fraction of a gradient's span.
/// </summary>
public class FGradientPoint
{
	public float Location;
	public Color Color;

	public FGradientPoint(float location, Color color)
	{
		Location = location;
		Color = color;
	}
}
