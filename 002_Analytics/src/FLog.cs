using System.Collections.Generic;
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

	/// <summary>
	/// Writes a line of a part's log, named by the part.
	/// </summary>
	public static void Log (string category, string str) {
		Debug.Log (category + ": " + str);
	}

	/// <summary>
	/// Adds the game's log files to a list, such as a bug report's attachments. The log goes to the
	/// engine's log, which keeps no file here, so there is none to add.
	/// </summary>
	public static void AddFilenameList (List<string> filenames) {
	}
}
