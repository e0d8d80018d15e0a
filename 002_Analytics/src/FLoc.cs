using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// Localized strings by key, read from the strings table Data/Strings on first use.
/// </summary>
public static class FLoc {
	public const string cStringsAsset = "Data/Strings";

	private static Dictionary<string, string> mStrings = null;

	/// <summary>
	/// The device's culture, for reading numbers and prices as the player types them.
	/// </summary>
	public static CultureInfo SystemCulture {
		get { return CultureInfo.CurrentCulture; }
	}

	private static Dictionary<string, string> Strings {
		get {
			if (mStrings == null) {
				mStrings = new Dictionary<string, string> ();
				XmlElement root = FUtil.LoadXmlAsset (cStringsAsset);
				if (root != null) {
					foreach (XmlElement child in root.Elements ()) {
						mStrings[child.GetAttrib ("Name", string.Empty)] = child.InnerText;
					}
				}
			}
			return mStrings;
		}
	}

	/// <summary>
	/// The string for key, or null when the table has none.
	/// </summary>
	public static string GetStringOrNull (string key) {
		return key == null ? null : Strings.Get (key);
	}

	/// <summary>
	/// The string for key; a missing key gives the key itself, logged when logMissing is set.
	/// </summary>
	public static string GetString (string key, bool logMissing = true) {
		string str = GetStringOrNull (key);
		if (str == null) {
			if (logMissing) {
				Debug.Log ("FLoc: no string for " + key);
			}
			return key;
		}
		return str;
	}

	/// <summary>
	/// The string for key with {0}, {1}, ... replaced by args.
	/// </summary>
	public static string Format (string key, params object[] args) {
		return string.Format (SystemCulture, GetString (key), args);
	}

	/// <summary>
	/// The number with its sign, "+5" or "-5".
	/// </summary>
	public static string FormatSignedNumber (int number) {
		return number.ToString ("+#,0;-#,0;0", SystemCulture);
	}
}
