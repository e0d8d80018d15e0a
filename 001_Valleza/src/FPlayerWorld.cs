//
// This is a class to contain data specific to non-human players on a single world.
//

using UnityEngine;

/// <summary>
/// Per-world, non-human player.
/// </summary>
public class FPlayerWorld : FPlayer
{
	public FPlayerWorld()
	{
	}

	#region Initialization

	public override void Initialize()
	{
		// Type is set before base.Initialize so the base setup sees the world type.
		Type = FPlayer.Types.World;
		base.Initialize();
	}

	#endregion Initialization
}
