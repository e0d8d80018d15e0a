using UnityEngine;

/// <summary>
/// A unit of a squad and the place the squad's formation gives it.
/// </summary>
public class FSquadUnitEntry
{
    public FUnit Unit;
    public Vector3 FormationPosition;

    public FSquadUnitEntry(FUnit unit)
    {
        Unit = unit;
        FormationPosition = unit.Position;
    }
}
