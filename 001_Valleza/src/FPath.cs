using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The waypoints a mover goes through, in order.
/// </summary>
public class FPath
{
    public List<FPathWaypoint> Waypoints = new List<FPathWaypoint>();

    public void Clear()
    {
        Waypoints.Clear();
    }

    public void AddWaypoint(Vector3 p)
    {
        Waypoints.Add(new FPathWaypoint(p));
    }
}
