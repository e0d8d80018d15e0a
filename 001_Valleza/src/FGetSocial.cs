using GetSocialSDK;

/// <summary>
/// The game's use of the GetSocial SDK: its windows, closed when the game leaves or comes back to the
/// foreground, and the look they are drawn with.
/// </summary>
public static class FGetSocial
{
	public static class GetSocialHelper
	{
		public static void CloseGetSocialWindows ()
		{
			GetSocial.Instance.Close ();
		}
	}

	public static class DefaultUiConfiguration
	{
		public const string Name = "Default";

		/// <summary>
		/// Hands the SDK the game's default UI configuration again, as the screen may have turned.
		/// </summary>
		public static void Load ()
		{
			GetSocial.Instance.SetUiConfiguration (Name);
		}
	}
}
