// Stand-in for the DeltaDNA SDK's analytics client: a plain stand-in that keeps the events it is given.
using System;
using System.Collections.Generic;

namespace DeltaDNA
{
	public class DDNA
	{
		public static readonly DDNA Instance = new DDNA ();

		/// <summary>Every event recorded, oldest first, with its name.</summary>
		public readonly List<KeyValuePair<string, EventBuilder>> RecordedEvents = new List<KeyValuePair<string, EventBuilder>> ();

		public string Platform { get; set; } = "ANDROID";

		public string SessionID { get; set; } = Guid.NewGuid ().ToString ();

		public string EnvironmentKey { get; set; } = string.Empty;

		public string UserID { get; private set; }

		/// <summary>Starts a new session for the given user.</summary>
		public void StartSDK (string userID)
		{
			UserID = userID;
			SessionID = Guid.NewGuid ().ToString ();
		}

		public void RecordEvent (string eventName, EventBuilder eventParams)
		{
			lock (RecordedEvents) {
				RecordedEvents.Add (new KeyValuePair<string, EventBuilder> (eventName, eventParams));
			}
		}
	}
}
