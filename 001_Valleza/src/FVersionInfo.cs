using System;

/// <summary>
/// The game's version and build number. The native side reports them at start; until it does, the
/// build number is the game assembly's own.
/// </summary>
public static class FVersionInfo
{
	static string mVersionString = typeof (FVersionInfo).Assembly.GetName ().Version.ToString ();

	public static int CoreBuildNumber { get; private set; } = typeof (FVersionInfo).Assembly.GetName ().Version.Build;

	public static string Branch { get; set; }

	/// <summary>
	/// The app's public key for Google Play billing, which the build is given; there is none here.
	/// </summary>
	public static string GooglePlayPublicKey { get; set; }

	public static string GetVersionString ()
	{
		return mVersionString;
	}

	public static void SetVersionString (string versionString)
	{
		mVersionString = versionString;
	}

	/// <summary>
	/// A string that is no whole number leaves the build number as it was.
	/// </summary>
	public static void SetBuildNumber (string buildNumber)
	{
		int number;
		if (int.TryParse (buildNumber, out number)) {
			CoreBuildNumber = number;
		}
	}
}
