using UnityEngine;

/// <summary>
/// An axis-aligned bounding rectangle.
/// </summary>
public class FRect
{
	/// <summary>
	/// Both corners lie on the ground plane; y is always zero for rects built from a center and
	/// size.
	/// </summary>
	public Vector3 Min;
	public Vector3 Max;
	
	/// <summary>
	/// Default ctor.
	/// Initializes rect to a zero sized rect at the origin.
	/// </summary>
	public FRect()
	{
		Min = Vector3.zero;
		Max = Vector3.zero;
	}
	
	/// <summary>
	/// Initialize min and max from a center and size.
	/// <param name="position">The center position of the rect.</param>
	/// <param name="size">The size of the rect.</param>
	/// </summary>
	public FRect(Vector3 position, Vector3 size)
	{
		// Center (4,2,6) with size (2,8,4) gives Min (3,0,4) and Max (5,0,8); the height of
		// position and size is dropped.
		Min = position - (size / 2f);
		Min.y = 0f;
		Max = position + (size / 2f);
		Max.y = 0f;
	}
	
	/// <summary>
	/// <returns>
	/// Bottom left corner of rect
	/// </returns>
	/// </summary>
	public Vector3 MinXMinZ
	{
		get
		{
			return Min;
		}
	}
	
	/// <summary>
	/// <returns>
	/// Top left corner of rect
	/// </returns>
	/// </summary>
	public Vector3 MinXMaxZ
	{
		get
		{
			// Corners built from min and max mix x and z and also keep y at zero.
			return new Vector3(Min.x, 0f, Max.z);
		}
	}
	
	/// <summary>
	/// <returns>
	/// Top right corner of rect
	/// </returns>
	/// </summary>
	public Vector3 MaxXMaxZ
	{
		get
		{
			return Max;
		}
	}
	
	/// <summary>
    /// <returns>
	/// Bottom right corner of rect
	/// </returns>
	/// </summary>
	public Vector3 MaxXMinZ
	{
		get
		{
			return new Vector3(Max.x, 0f, Min.z);
		}
	}
}
