using UnityEngine;

/// <summary>
/// The game's log.
/// </summary>
public static class FLog {
	/// <summary>
	/// Writes a finished report to the engine's log.
	/// </summary>
	public static void FinalUnityLog (string str) {
		Debug.Log (str);
	}
}
