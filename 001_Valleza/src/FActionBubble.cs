using UnityEngine;

/// <summary>
/// The round bubble an action's icon sits in; the territory popup lays its icons out at its size.
/// </summary>
public static class FActionBubble
{
	public static readonly Vector2 cBubbleSize = new Vector2 (64f, 64f);
}
