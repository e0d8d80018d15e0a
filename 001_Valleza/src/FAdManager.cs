using UnityEngine;

/// <summary>
/// Asks the player to rate the game: sends the device to the game's page in the store.
/// </summary>
public static class FAdManager
{
	public static void ShowUserRateDialog ()
	{
		Application.OpenURL ("market://details?id=" + Application.identifier);
	}
}
