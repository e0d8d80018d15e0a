// Stand-in for the PlayFab service's client request and result types.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	public class LogEventRequest
	{
		public string EventName;
		public Dictionary<string, object> Body;
	}

	public class LogEventResult
	{
	}

	public class LoginWithAndroidDeviceIDRequest
	{
		public string AndroidDevice;
		public string AndroidDeviceId;
		public bool CreateAccount;
	}

	public class LoginWithFacebookRequest
	{
		public string AccessToken;
		public bool CreateAccount;
	}

	/// <summary>
	/// Carries only the ID and the ticket; PlayFab's LoginResult also has fields such as
	/// NewlyCreated.
	/// </summary>
	public class LoginResult
	{
		public string PlayFabId;
		public string SessionTicket;
	}

	public class LinkFacebookAccountRequest
	{
		public string AccessToken;
	}

	public class LinkFacebookAccountResult
	{
	}

	public class GetLeaderboardAroundCurrentUserRequest
	{
		public string StatisticName;
		public int MaxResultsCount;
	}

	public class GetLeaderboardAroundCurrentUserResult
	{
		public List<PlayerLeaderboardEntry> Leaderboard;
	}

	public class PlayerLeaderboardEntry
	{
		public string PlayFabId;
		public string DisplayName;
		public int Position;
		public int StatValue;
	}
}
