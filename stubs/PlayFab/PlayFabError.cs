// Stand-in for the PlayFab service's error answer.
namespace PlayFab
{
	public class PlayFabError
	{
		public PlayFabErrorCode Error;
		public string ErrorMessage;
	}
}
