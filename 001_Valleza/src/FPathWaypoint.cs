using UnityEngine;

/// <summary>
/// One point of a path.
/// </summary>
public class FPathWaypoint
{
    public Vector3 Waypoint;

    public FPathWaypoint(Vector3 p)
    {
        Waypoint = p;
    }
}
