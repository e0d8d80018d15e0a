/// <summary>
/// The game's settings: FConfigCore's, and the game's own static properties, set from the config text.
/// </summary>
public class FConfig : FConfigCore {
	/// <summary>
	/// The game's server: "titleId;serverUri".
	/// </summary>
	public static string VallezaServerString { get; set; }

	/// <summary>
	/// The server's name, as bug reports give it.
	/// </summary>
	public static string VallezaServerName { get; set; }

	/// <summary>
	/// Seconds a batch of commands may wait for the server's answer; 0 waits for ever.
	/// </summary>
	public static int RequestTimeout { get; set; }

	/// <summary>
	/// Sent with each batch when set, to turn on the server's debugging.
	/// </summary>
	public static string ServerDebugKey { get; set; }

	public static bool DisableFacebook { get; set; }

	/// <summary>
	/// The game's app on Facebook; none is set here.
	/// </summary>
	public static string FacebookAppID { get; set; }

	/// <summary>
	/// Real shadows are drawn, so the models' own shadow planes are hidden.
	/// </summary>
	public static bool EnableShadows { get; set; }

	/// <summary>
	/// The frame times are drawn as a graph on the debug page.
	/// </summary>
	public static bool ShowFPSGraph { get; set; }

	/// <summary>
	/// The FPS graph draws in colours that colour-blind players can tell apart.
	/// </summary>
	public static bool ColorBlindFPSGraph { get; set; }

	/// <summary>
	/// Screenshots get a file of their own, named by the time they were taken, rather than one reused file.
	/// </summary>
	public static bool TimestampScreenshots { get; set; }

	/// <summary>
	/// Makes FConfig the class whose settings the config names, then reads the config text into them.
	/// </summary>
	public static void Init (string configText) {
		mDerivedType = typeof (FConfig);
		ProcessString (configText);
	}
}
