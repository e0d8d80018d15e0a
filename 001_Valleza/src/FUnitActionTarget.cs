/*
 * Pairs an optional target unit with a world position.
 */
using UnityEngine;

public class FUnitActionTarget
{
    public FUnit Unit;
    public Vector3 Position;

    public FUnitActionTarget(FUnit t, Vector3 p) { Unit = t; Position = p; }
}
