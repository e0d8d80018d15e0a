using System.Globalization;

/// <summary>
/// Parsers for settings and data text; numbers are read the same whatever the device's culture.
/// </summary>
public static class FParse {
	public static bool TryInt (string str, out int val) {
		return int.TryParse (str, NumberStyles.Integer, CultureInfo.InvariantCulture, out val);
	}

	public static bool TryFloat (string str, out float val) {
		return float.TryParse (str, NumberStyles.Float, CultureInfo.InvariantCulture, out val);
	}

	/// <summary>
	/// Reads "true" or "false" in any case.
	/// </summary>
	public static bool TryBool (string str, out bool val) {
		return bool.TryParse (str, out val);
	}
}
