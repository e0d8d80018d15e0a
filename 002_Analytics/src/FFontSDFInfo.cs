using UnityEngine;

/// <summary>
/// Outline and shadow settings of a label drawn with a distance-field font.
/// </summary>
public class FFontSDFInfo
{
	public Color OutlineColor = Color.black;
	public Color ShadowColor = Color.black;
	public float ShadowOffsetX;
	public float ShadowOffsetY;
	public bool ShadowEnabled;
	public float SmoothingFactor;
	public float OutlineCenter;
	public float OutlineEnd;
}
