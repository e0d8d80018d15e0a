/*
 * Follows one record from ValviLixInit through the started game: first into two file-backed
 * queues, then out to the PlayFab sender and the telemetry sender. The test clears PlayFab's
 * logged events and listens to LogEmitter, so it can check both what was sent and what was logged.
 * The listener is unhooked in finally, so later tests do not collect messages from this one.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlayFab;
using UnityEngine;
using ValviLix.Analytics;
using ValviLix.External.Analytics;
using Xunit;

namespace Valleza.Tests.Analytics
{
	public class PipelineTests
	{
		/// <summary>
		/// Gives an empty string while the queue file does not exist yet, so callers can poll
		/// before the first write.
		/// </summary>
		private static string QueueText (string folder, string name)
		{
			string path = Path.Combine (folder, "Valvilix", name);
			return File.Exists (path) ? File.ReadAllText (path) : "";
		}

		[Fact]
		public void A_record_logged_after_the_start_reaches_both_file_queues_and_both_senders ()
		{
			string folder = Engine.Restart ();
			lock (PlayFabClientAPI.LoggedEvents) {
				PlayFabClientAPI.LoggedEvents.Clear ();
			}
			List<string> emitted = new List<string> ();
			LogEmittedHandler listen = (message, e) => emitted.Add (message);
			LogEmitter.Emitted += listen;
			try {
				Engine.StartApp ();
				AnalyticsRecord record = new AnalyticsRecord ("pipeline_test");
				record.Add ("level", 3);
				MonoSingleton<ValviLixInit>.inst.LogAnalyticsRecord (record);

				// Moved from memory to the files after five seconds, on a background worker.
				Engine.RunUntil (5.5f);
				Engine.RunUntil (() => QueueText (folder, "analytics-queue-playfab").Contains ("pipeline_test")
				&& QueueText (folder, "analytics-queue-valvilix").Contains ("pipeline_test"), 0.01f);
				Assert.Empty (PlayFabClientAPI.LoggedEvents);

				// The first dispatch comes after fifteen seconds.
				Engine.RunUntil (15.2f);
				Assert.Equal ("pipeline_test", PlayFabClientAPI.LoggedEvents.Single ().EventName);
				Assert.Equal (3, PlayFabClientAPI.LoggedEvents.Single ().Body ["level"]);
				// After the PlayFab send the PlayFab queue file is empty, while the record stays
				// in the valvilix queue.
				Assert.Equal ("", QueueText (folder, "analytics-queue-playfab").Trim ());
				Assert.Contains (emitted, m => m.StartsWith ("Dispatching to ValviLixAnalyticsSender") && m.Contains ("pipeline_test"));

				// The telemetry server cannot be reached here: the record stays for a retry.
				Engine.RunUntil (() => emitted.Any (m => m.StartsWith ("Send failed")));
				Assert.Contains ("pipeline_test", QueueText (folder, "analytics-queue-valvilix"));
			} finally {
				LogEmitter.Emitted -= listen;
			}
		}
	}
}
