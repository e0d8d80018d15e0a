// Stand-in for the PlayFab service's client API: a plain stand-in that lets the game's calls run here.
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab
{
	public delegate void ErrorCallback (PlayFabError error);

	public static partial class PlayFabClientAPI
	{
		public delegate void LogEventCallback (LogEventResult result);

		/// <summary>Every event the service took, oldest first.</summary>
		public static readonly List<LogEventRequest> LoggedEvents = new List<LogEventRequest> ();

		public static void LogEvent (LogEventRequest request, LogEventCallback resultCallback, ErrorCallback errorCallback)
		{
			if (currentPlayer == null) {
				errorCallback (new PlayFabError { Error = PlayFabErrorCode.NotAuthenticated, ErrorMessage = "Not signed in" });
				return;
			}
			lock (LoggedEvents) {
				LoggedEvents.Add (request);
			}
			if (resultCallback != null) {
				resultCallback (new LogEventResult ());
			}
		}
	}
}
