/*
 * Posts each serialized record as a UTF-8 body to a fixed telemetry URL through Unity's WWW and
 * reports the result to the ValviLix dispatcher of the ValviLixInit singleton: a dequeue on
 * success, a retry on any error. The serializer must be set through SetAnalyticsRecordSerializer
 * before Send, and the header dictionary is filled in Awake and reused across sends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValviLix.Analytics;
using UnityEngine;

namespace ValviLix.External.Analytics
{
	public class ValviLixAnalyticsSender : MonoBehaviour, IAnalyticsSender
	{
		private IAnalyticsRecordSerializer serializer;
		private Dictionary<string,string> headers = new Dictionary<string,string> ();
		private System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding ();

		private void Awake ()
		{
			headers.Add ("User-Agent", "curl/7.37.1");
			headers.Add ("Content-Type", "text/json");
		}

		public void Send (IAnalyticsRecord record)
		{
			string serializedRecord = serializer.Serialize (record);
			string serverUrl = "https://alpha.telemetry.example/telemetry/valleza";
			// The header dictionary is shared between sends, so the previous Content-Length must
			// go first; Add would throw on a duplicate key.
			if (headers.ContainsKey ("Content-Length")) {
				headers.Remove ("Content-Length");
			}
			byte[] payload = encoding.GetBytes (serializedRecord);
			headers.Add ("Content-Length", payload.Length.ToString ());
			WWW request = new WWW (serverUrl, payload, headers);
			StartCoroutine (WaitForResponse (request));
		}

		private IEnumerator WaitForResponse (WWW www)
		{
			// Suspends the coroutine until the request finishes, whether it succeeds or fails.
			yield return www;

			// Success dequeues the record and failure asks for a retry. Both always go to the
			// ValviLix dispatcher.
			if (www.error == null) {
				MonoSingleton<ValviLixInit>.inst.ValviLixDispatcher.Process (DispatcherHandlerInstructions.Dequeue);
			} else {
				MonoSingleton<ValviLixInit>.inst.ValviLixDispatcher.Process (DispatcherHandlerInstructions.Retry);
			}
		}

		public void SetAnalyticsRecordSerializer (IAnalyticsRecordSerializer serializer)
		{
			this.serializer = serializer;
		}
	}
}
