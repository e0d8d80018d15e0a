using UnityEngine;

/// <summary>
/// One glyph of laid-out text: its rect in the line's space and the corners it is drawn at once
/// the label has placed the line.
/// </summary>
public class FLetterQuad
{
	public char Letter;
	public Rect rect;

	public Vector2 topLeft;
	public Vector2 topRight;
	public Vector2 bottomRight;
	public Vector2 bottomLeft;

	public Vector2 uvTopLeft;
	public Vector2 uvTopRight;
	public Vector2 uvBottomRight;
	public Vector2 uvBottomLeft;

	/// <summary>
	/// Moves the rect by the offsets, with the corners on whole pixels at the drawn scale.
	/// </summary>
	public void CalculateVectors(float offsetX, float offsetY, float scale)
	{
		float left = Snap(rect.xMin + offsetX, scale);
		float right = Snap(rect.xMax + offsetX, scale);
		float bottom = Snap(rect.yMin + offsetY, scale);
		float top = Snap(rect.yMax + offsetY, scale);
		topLeft = new Vector2(left, top);
		topRight = new Vector2(right, top);
		bottomRight = new Vector2(right, bottom);
		bottomLeft = new Vector2(left, bottom);
	}

	private static float Snap(float value, float scale)
	{
		return scale > 0 ? Mathf.Round(value * scale) / scale : value;
	}
}
