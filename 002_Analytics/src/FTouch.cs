using UnityEngine;

/// <summary>
/// A touch in stage points, as the touch manager hands it to touchables.
/// </summary>
public class FTouch
{
	public int FingerId;
	public Vector2 Position;
	public Vector2 RawPosition;
	public Vector2 DeltaPosition;
	public float DeltaTime;
	public int TapCount;
	public TouchPhase Phase;
}
