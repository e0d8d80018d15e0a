// Stand-in for the PlayFab SDK's settings: the title the calls are made for.
namespace PlayFab
{
	public static class PlayFabSettings
	{
		public static string TitleId;
	}
}
