// Stand-in for the PlayFab service's error codes: those the game names.
namespace PlayFab
{
	public enum PlayFabErrorCode
	{
		Success,
		AccountAlreadyLinked,
		LinkedAccountAlreadyClaimed,
		NotAuthenticated
	}
}
