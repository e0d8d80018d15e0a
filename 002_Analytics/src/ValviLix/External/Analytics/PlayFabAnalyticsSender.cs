using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using ValviLix.Analytics;

namespace ValviLix.External.Analytics
{
	/// <summary>
	/// Sends a record as a PlayFab event named after the record, and answers the PlayFab dispatcher.
	/// </summary>
	public class PlayFabAnalyticsSender : IAnalyticsSender
	{
		public void Send (IAnalyticsRecord record)
		{
			LogEventRequest request = new LogEventRequest {
				EventName = record.RecordName,
				Body = new Dictionary<string,object> (record.GetData ())
			};
			PlayFabClientAPI.LogEvent (request, result => {
				MonoSingleton<ValviLixInit>.inst.PlayFabDispatcher.Process (DispatcherHandlerInstructions.Dequeue);
			}, error => {
				MonoSingleton<ValviLixInit>.inst.PlayFabDispatcher.Process (DispatcherHandlerInstructions.Retry);
			});
		}
	}
}
