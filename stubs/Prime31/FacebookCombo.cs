// Stand-in for Prime31's FacebookCombo, Facebook sign-in: no one is ever logged in here.
namespace Prime31
{
	public static class FacebookCombo
	{
		public static bool isSessionValid ()
		{
			return false;
		}

		public static string getAccessToken ()
		{
			return string.Empty;
		}
	}
}
