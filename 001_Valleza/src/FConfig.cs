/// <summary>
/// The game's settings: FConfigCore's, and the game's own static properties, set from the config text.
/// </summary>
public class FConfig : FConfigCore {
	/// <summary>
	/// Makes FConfig the class whose settings the config names, then reads the config text into them.
	/// </summary>
	public static void Init (string configText) {
		mDerivedType = typeof (FConfig);
		ProcessString (configText);
	}
}
