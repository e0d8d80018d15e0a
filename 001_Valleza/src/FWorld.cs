using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The running level (FApp.World, null between levels). Here only what the definitions ask of it:
/// its map types and tile size, the random sequence and triggers that loot is rolled with, the
/// cards unlocked during the level; the battle fills in the rest.
/// </summary>
public class FWorld : MonoBehaviour
{
	public enum MapSubtype
	{
		None,
		FVP,
		Repel,
		Town,
		Story
	}

	public static readonly Vector2 cDefaultTileSize = new Vector2 (64f, 64f);

	public FRandom Random = new FRandom ();
	public FTriggerManager Triggers = new FTriggerManager ();

	/// <summary>
	/// The cards unlocked while the level runs, which its human player may then play.
	/// </summary>
	public List<string> UnlockedCards = new List<string> ();

	public void AddUnlockedCard (string cardName)
	{
		UnlockedCards.Add (cardName);
	}
}
