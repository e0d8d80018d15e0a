using UnityEngine;

/// <summary>
/// A 2D affine transform: a point (x, y) maps to (a * x + c * y + tx, b * x + d * y + ty).
/// </summary>
public class FMatrix
{
	public float a = 1;
	public float b = 0;
	public float c = 0;
	public float d = 1;
	public float tx = 0;
	public float ty = 0;

	/// <summary>
	/// Scale first, then rotate clockwise by rotation degrees, then move to (x, y).
	/// </summary>
	public void SetScaleThenRotate(float x, float y, float scaleX, float scaleY, float rotation)
	{
		float radians = -rotation * Mathf.Deg2Rad;
		float cos = Mathf.Cos(radians);
		float sin = Mathf.Sin(radians);
		a = scaleX * cos;
		b = scaleX * sin;
		c = -scaleY * sin;
		d = scaleY * cos;
		tx = x;
		ty = y;
	}

	/// <summary>
	/// This becomes local followed by parent: a point in local space lands in the parent's parent.
	/// </summary>
	public void ConcatAndCopyValues(FMatrix local, FMatrix parent)
	{
		float na = parent.a * local.a + parent.c * local.b;
		float nb = parent.b * local.a + parent.d * local.b;
		float nc = parent.a * local.c + parent.c * local.d;
		float nd = parent.b * local.c + parent.d * local.d;
		float ntx = parent.a * local.tx + parent.c * local.ty + parent.tx;
		float nty = parent.b * local.tx + parent.d * local.ty + parent.ty;
		a = na; b = nb; c = nc; d = nd; tx = ntx; ty = nty;
	}

	public void CopyValues(FMatrix source)
	{
		a = source.a; b = source.b; c = source.c; d = source.d; tx = source.tx; ty = source.ty;
	}

	/// <summary>
	/// This becomes source with a scale applied before it.
	/// </summary>
	public void PreScale(float scaleX, float scaleY, FMatrix source)
	{
		a = source.a * scaleX;
		b = source.b * scaleX;
		c = source.c * scaleY;
		d = source.d * scaleY;
		tx = source.tx;
		ty = source.ty;
	}

	public void ApplyVector3FromLocalVector2(ref Vector3 result, Vector2 local, float z = 0)
	{
		result.x = a * local.x + c * local.y + tx;
		result.y = b * local.x + d * local.y + ty;
		result.z = z;
	}

	/// <summary>
	/// The point in this matrix's local space that it maps onto the given point.
	/// </summary>
	public Vector2 GetLocalPosition(Vector2 point)
	{
		float determinant = a * d - b * c;
		float x = point.x - tx;
		float y = point.y - ty;
		return new Vector2((d * x - c * y) / determinant, (a * y - b * x) / determinant);
	}
}
