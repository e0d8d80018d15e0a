using System.Collections.Generic;

/// <summary>
/// The objectives of a raid on another player's level, and which of them the raid met; the
/// resource buildings destroyed are indices into the level's FVP resource building types.
/// </summary>
public class FPvpObjectives
{
	public bool KeepDestroyed { get; set; }

	public bool DefensesDestroyed { get; set; }

	public bool TotalDestruction { get; set; }

	public bool AllHeroesSurvive { get; set; }

	public bool SpeedyVictory { get; set; }

	public List<int> DestroyedResourceBuildings = new List<int> ();
}
