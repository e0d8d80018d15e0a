// Stand-in for the PlayFab service's sign-in and leaderboard calls: a plain stand-in that answers in
// process. A sign-in makes a PlayFab ID and a session ticket from the device's ID (or the Facebook
// token); the leaderboard holds the players signed in here, in the order they first signed in.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using PlayFab.ClientModels;

namespace PlayFab
{
	public static partial class PlayFabClientAPI
	{
		public delegate void LoginWithAndroidDeviceIDCallback (LoginResult result);

		public delegate void LoginWithFacebookCallback (LoginResult result);

		public delegate void LinkFacebookAccountCallback (LinkFacebookAccountResult result);

		public delegate void GetLeaderboardAroundCurrentUserCallback (GetLeaderboardAroundCurrentUserResult result);

		private static readonly List<string> players = new List<string> ();
		private static string currentPlayer;

		public static void LoginWithAndroidDeviceID (LoginWithAndroidDeviceIDRequest request, LoginWithAndroidDeviceIDCallback resultCallback, ErrorCallback errorCallback)
		{
			// The callback runs before this call returns, on the caller's thread, whereas the
			// PlayFab service answers later, over the network.
			LoginResult result = Login (request.AndroidDeviceId, request.CreateAccount);
			if (result == null) {
				errorCallback (new PlayFabError { Error = PlayFabErrorCode.NotAuthenticated, ErrorMessage = "No account for this device" });
			} else {
				resultCallback (result);
			}
		}

		public static void LoginWithFacebook (LoginWithFacebookRequest request, LoginWithFacebookCallback resultCallback, ErrorCallback errorCallback)
		{
			LoginResult result = Login ("facebook:" + request.AccessToken, request.CreateAccount);
			if (result == null) {
				errorCallback (new PlayFabError { Error = PlayFabErrorCode.NotAuthenticated, ErrorMessage = "No account for this Facebook user" });
			} else {
				resultCallback (result);
			}
		}

		public static void LinkFacebookAccount (LinkFacebookAccountRequest request, LinkFacebookAccountCallback resultCallback, ErrorCallback errorCallback)
		{
			if (currentPlayer == null) {
				errorCallback (new PlayFabError { Error = PlayFabErrorCode.NotAuthenticated, ErrorMessage = "Not signed in" });
				return;
			}
			string facebookId = IdOf ("facebook:" + request.AccessToken);
			if (players.Contains (facebookId)) {
				errorCallback (new PlayFabError { Error = PlayFabErrorCode.LinkedAccountAlreadyClaimed, ErrorMessage = "Facebook account already claimed" });
				return;
			}
			// Success is reported, but no link is stored, so a later LoginWithFacebook with this
			// token does not reach the signed-in player as it would on PlayFab: it fails without
			// CreateAccount, or makes a new account with it.
			resultCallback (new LinkFacebookAccountResult ());
		}

		public static void GetLeaderboardAroundCurrentUser (GetLeaderboardAroundCurrentUserRequest request, GetLeaderboardAroundCurrentUserCallback resultCallback, ErrorCallback errorCallback)
		{
			if (currentPlayer == null) {
				errorCallback (new PlayFabError { Error = PlayFabErrorCode.NotAuthenticated, ErrorMessage = "Not signed in" });
				return;
			}
			List<PlayerLeaderboardEntry> board = new List<PlayerLeaderboardEntry> ();
			int first = Math.Max (0, players.IndexOf (currentPlayer) - request.MaxResultsCount / 2);
			for (int i = first; i < players.Count && board.Count < request.MaxResultsCount; i++) {
				// StatValue is always 0 here, whereas PlayFab returns each player's value of the
				// named statistic.
				board.Add (new PlayerLeaderboardEntry { PlayFabId = players [i], Position = i, StatValue = 0 });
			}
			resultCallback (new GetLeaderboardAroundCurrentUserResult { Leaderboard = board });
		}

		private static LoginResult Login (string id, bool createAccount)
		{
			string playFabId = IdOf (id);
			if (!players.Contains (playFabId)) {
				if (!createAccount) {
					return null;
				}
				players.Add (playFabId);
			}
			currentPlayer = playFabId;
			return new LoginResult { PlayFabId = playFabId, SessionTicket = playFabId + "-" + PlayFabSettings.TitleId + "-" + Guid.NewGuid ().ToString ("N") };
		}

		private static string IdOf (string id)
		{
			using (SHA256 sha = SHA256.Create ()) {
				byte[] hash = sha.ComputeHash (Encoding.UTF8.GetBytes (id ?? string.Empty));
				return BitConverter.ToString (hash, 0, 8).Replace ("-", string.Empty);
			}
		}
	}
}
