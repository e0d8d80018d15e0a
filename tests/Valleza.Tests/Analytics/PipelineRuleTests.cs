using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PlayFab;
using UnityEngine;
using ValviLix.Analytics;
using ValviLix.External.Analytics;
using Xunit;

namespace Valleza.Tests.Analytics
{
	public class PipelineRuleTests
	{
		/// <summary>
		/// Records the game time of every run, so a test can check when the scheduler fired it.
		/// </summary>
		private class CountingTask : ITask
		{
			public List<float> Runs = new List<float> ();

			public void Run ()
			{
				Runs.Add (Time.time);
			}
		}

		/// <summary>
		/// Sends nothing and keeps each record's name, so a test can assert the order and number of
		/// sends.
		/// </summary>
		private class KeepingSender : IAnalyticsSender
		{
			public List<string> Sent = new List<string> ();

			public void Send (IAnalyticsRecord record)
			{
				Sent.Add (record.RecordName);
			}
		}

		/// <summary>
		/// Every test record carries one text field besides its name.
		/// </summary>
		private static AnalyticsRecord Record (string name)
		{
			AnalyticsRecord record = new AnalyticsRecord (name);
			record.Add ("text", "some value");
			return record;
		}

		[Fact]
		public void The_dual_logger_checks_each_queue_against_its_limit_on_its_own ()
		{
			InMemoryAnalyticsRecordQueue full = new InMemoryAnalyticsRecordQueue ();
			InMemoryAnalyticsRecordQueue empty = new InMemoryAnalyticsRecordQueue ();
			full.Enqueue (Record ("first"));
			// The limit equals the size the first queue already has, so that queue is at its limit
			// while the second is under it; the test expects the new record to reach only the
			// second queue.
			DualAnalyticsLogger logger = new DualAnalyticsLogger (full, empty, (int)full.SizeInBytes ());

			logger.Log (Record ("second"));

			Assert.Equal (1, full.Count ());
			Assert.Equal ("second", empty.Dequeue ().RecordName);
		}

		[Fact]
		public void The_serializer_keeps_names_and_typed_values_and_answers_null_to_bad_text ()
		{
			JsonFxAnalyticsRecordSerializer serializer = new JsonFxAnalyticsRecordSerializer ();
			AnalyticsRecord record = new AnalyticsRecord ("round_trip");
			record.Add ("text", "a \"quoted\"\nline");
			record.Add ("count", 7);
			// 5000000000 lies past the int range, so the later check that it reads back as a long
			// shows that the wider type is kept.
			record.Add ("big", 5000000000L);
			record.Add ("ratio", 0.25);
			record.Add ("missing", (string)null);

			IAnalyticsRecord back = serializer.Deserialize (serializer.Serialize (record));

			Assert.Equal ("round_trip", back.RecordName);
			// Compares the whole data dictionary, so every name and value must come back equal,
			// including the quoted multi-line text and the null.
			Assert.Equal (record.GetData (), back.GetData ());
			Assert.IsType<long> (back.GetData () ["big"]);
			// Text that is not JSON gives null, and so does JSON whose top level is an array
			// rather than an object.
			Assert.Null (serializer.Deserialize ("not json"));
			Assert.Null (serializer.Deserialize ("[1, 2]"));
		}

		[Fact]
		public void The_scheduler_runs_its_task_after_the_delay_then_at_its_frequency ()
		{
			Engine.Restart ();
			Scheduler scheduler = new GameObject ("S").AddComponent<Scheduler> ();
			CountingTask task = new CountingTask ();
			// The expected times fit a run on the first frame strictly past each due time, with
			// the next due time counted from the run itself: 2.5 comes first, then 8, the first
			// frame past 7.5, while the next due time, 13, is never passed by RunUntil(13).
			scheduler.Schedule (task, 2, 5);

			Engine.RunUntil (2f, 0.5f);
			Assert.Empty (task.Runs);
			Engine.RunUntil (13f, 0.5f);

			Assert.Equal (new[] { 2.5f, 8f }, task.Runs);
		}

		[Fact]
		public void The_dispatcher_drops_a_sent_record_and_keeps_one_to_retry ()
		{
			Engine.Restart ();
			Scheduler scheduler = new GameObject ("S").AddComponent<Scheduler> ();
			InMemoryAnalyticsRecordQueue queue = new InMemoryAnalyticsRecordQueue ();
			KeepingSender sender = new KeepingSender ();
			Dispatcher dispatcher = new Dispatcher (sender, queue, scheduler, new JsonFxAnalyticsRecordSerializer ());
			queue.Enqueue (Record ("one"));
			queue.Enqueue (Record ("two"));

			dispatcher.Run ();
			dispatcher.Run (); // still waiting for the answer: nothing more is sent
			// Answering the first send with Dequeue takes "one" out of the queue.
			dispatcher.Process (DispatcherHandlerInstructions.Dequeue);
			Engine.RunUntil (0.2f);
			// Answering the second send with Retry keeps "two" queued; the checks at 30 and 30.5
			// expect it to go out again about 30 seconds after this answer.
			dispatcher.Process (DispatcherHandlerInstructions.Retry);
			Engine.RunUntil (30f);
			Assert.Equal (new[] { "one", "two" }, sender.Sent);
			Engine.RunUntil (30.5f);

			Assert.Equal (new[] { "one", "two", "two" }, sender.Sent);
			// The retried "two" is still waiting for its answer, so it stays queued.
			Assert.Equal (1, queue.Count ());
		}

		[Fact]
		public void A_PlayFab_event_refused_while_no_one_is_signed_in_is_sent_again_after_the_sign_in ()
		{
			string path = Path.Combine (Engine.Restart (), "Valvilix", "analytics-queue-playfab");
			// Clears PlayFabClientAPI's private static currentPlayer by reflection, so the first
			// dispatch runs with no one signed in.
			typeof(PlayFabClientAPI).GetField ("currentPlayer", BindingFlags.NonPublic | BindingFlags.Static).SetValue (null, null);
			MonoSingleton<ValviLixInit>.inst.LogAnalyticsRecord (Record ("signed_out"));
			Engine.RunUntil (5.5f);
			// Waits on the file itself and not on game time, since the move to files finishes on a
			// background worker.
			Engine.RunUntil (() => File.Exists (path) && File.ReadAllText (path).Contains ("signed_out"), 0.01f);

			// Refused at the first dispatch; the game's start then signs in, and the retry comes 30 seconds later.
			Engine.RunUntil (15.2f);
			Engine.StartApp ();
			Engine.RunUntil (44.5f, 0.5f);
			// The record must still be in the file at 44.5 and gone by 45.5, which brackets the
			// retry around 45 seconds.
			Assert.Contains ("signed_out", File.ReadAllText (path));
			Engine.RunUntil (45.5f);
			Assert.DoesNotContain ("signed_out", File.ReadAllText (path));
		}

		[Fact]
		public void The_file_queue_survives_a_restart ()
		{
			string folder = Engine.Restart ();
			JsonFxAnalyticsRecordSerializer serializer = new JsonFxAnalyticsRecordSerializer ();
			FileAnalyticsRecordQueue queue = new FileAnalyticsRecordQueue (folder, "queue", serializer);
			// An empty memory queue is merged first, then one with two records; the checks expect
			// a merge to move every record out of memory into the file.
			AnalyticsRecordQueueMerge.Merge (new InMemoryAnalyticsRecordQueue (), queue);
			InMemoryAnalyticsRecordQueue memory = new InMemoryAnalyticsRecordQueue ();
			memory.Enqueue (Record ("one"));
			memory.Enqueue (Record ("two"));
			AnalyticsRecordQueueMerge.Merge (memory, queue);
			// Taking "one" off means the file must now hold only "two" for the reopened queue to
			// see it.
			queue.Dequeue ();

			// A second queue on the same folder and name reads the same file, as the game would
			// after a restart.
			FileAnalyticsRecordQueue reopened = new FileAnalyticsRecordQueue (folder, "queue", serializer);

			Assert.Equal (0, memory.Count ());
			Assert.Equal (1, reopened.Count ());
			Assert.Equal ("two", reopened.Peek ().RecordName);
			// The reopened queue must report the same byte size as the queue that wrote the file.
			Assert.Equal (queue.SizeInBytes (), reopened.SizeInBytes ());
		}
	}
}
