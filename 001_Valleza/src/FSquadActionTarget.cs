/*
 * Pairs an optional target squad with a world position for an action to aim at.
 */
using UnityEngine;

public class FSquadActionTarget
{
    public FSquadActionTarget(FSquad t, Vector3 p)
    {
        Squad = t;
        Position = p;
    }
    public FSquad Squad = null;
    public Vector3 Position = Vector3.zero;
}
