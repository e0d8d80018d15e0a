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
}
