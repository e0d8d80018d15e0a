/*
 * Tests the utilities' jobs after an engine start: loading text and XML assets, processing the
 * config text, bucketing values by loaded thresholds, and flushing the delayed destroy and dispose
 * queue on the next frame. Other tests need no start: the seeded random sequence and its saved
 * state, animation tags built from XML, name validation, and stopwatch and perf figures. The
 * stopwatch figures are caught by redirecting the console through CaptureLog.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

namespace Valleza.Tests.Utilities
{
	/// <summary>
	/// The utilities' jobs, as the program starts them from FApp.
	/// </summary>
	public class UtilityTests
	{
		private static XmlElement Xml (string text)
		{
			XmlDocument doc = new XmlDocument ();
			doc.LoadXml (text);
			return doc.DocumentElement;
		}

		/// <summary>
		/// The console writer is put back in the finally block, so a throwing action does not leave
		/// output redirected for later tests.
		/// </summary>
		private static string CaptureLog (Action action)
		{
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter ();
			Console.SetOut (log);
			try {
				action ();
			} finally {
				Console.SetOut (console);
			}
			return log.ToString ();
		}

		[Fact]
		public void The_start_loads_text_and_xml_assets_from_resources ()
		{
			Engine.Restart ();
			Engine.StartApp ();
			// The assets are loaded only once the bundle manager reports DownloadComplete.
			Engine.RunUntil (() => FAssetBundleManager.State == FAssetBundleManager.States.DownloadComplete);

			Assert.Contains ("ForceUnityLog", FUtil.LoadTextAsset ("Config"));
			Assert.Equal ("Buckets", FUtil.LoadXmlAsset ("Data/Buckets").Name);
			// A missing asset yields null rather than an exception.
			Assert.Null (FUtil.LoadXmlAsset ("Data/NoSuchAsset"));
		}

		[Fact]
		public void The_start_processes_the_config_text_into_values ()
		{
			Engine.Restart ();
			Engine.StartApp ();

			Assert.True (FConfigCore.ForceUnityLog);
			Assert.Equal ("True", FConfigCore.GetString ("ForceUnityLog"));
		}

		[Fact]
		public void The_start_loads_bucket_thresholds_that_name_a_value_s_bucket ()
		{
			Engine.Restart ();
			Engine.StartApp ();

			// Each value falls in the range of its thresholds: 0.5 is "< 1", 3 is "1-5", 12 is
			// "10-20" and 31 is "> 30". An unknown bucket name yields "".
			Assert.Equal ("< 1", FBucketer.Bucket ("SessionMinutes", 0.5f));
			Assert.Equal ("1-5", FBucketer.Bucket ("SessionMinutes", 3f));
			Assert.Equal ("10-20", FBucketer.Bucket ("SessionMinutes", 12f));
			Assert.Equal ("> 30", FBucketer.Bucket ("SessionMinutes", 31f));
			Assert.Equal ("", FBucketer.Bucket ("NoSuchBucket", 3f));
		}

		[Fact]
		public void A_random_sequence_repeats_from_its_seed_and_from_a_saved_state ()
		{
			FRandom first = new FRandom (42);
			FRandom second = new FRandom (42);
			// Two generators with the same seed must agree on 700 draws in a row.
			for (int i = 0; i < 700; i++) {
				Assert.Equal (first.RangeInt (0, 1000), second.RangeInt (0, 1000));
			}

			uint[] state = first.CopyState ();
			float[] expected = { first.RangeFloat (0f, 1f), first.RangeFloat (0f, 1f), first.RangeFloat (0f, 1f) };
			FRandom restored = new FRandom ();
			// CopyState takes a snapshot, so a generator given that snapshot repeats the three
			// floats drawn after it.
			restored.SetState (state);
			Assert.Equal (expected, new[] { restored.RangeFloat (0f, 1f), restored.RangeFloat (0f, 1f), restored.RangeFloat (0f, 1f) });
			Assert.NotEqual (new FRandom (7).RangeUInt (0, 1000000), new FRandom (8).RangeUInt (0, 1000000));
		}

		private class Disposable : IDelayedDispose
		{
			public int Disposed;

			public void DelayedDispose ()
			{
				Disposed++;
			}
		}

		[Fact]
		public void A_requested_destroy_and_dispose_happen_on_the_next_frame ()
		{
			Engine.Restart ();
			Engine.StartApp ();
			Assert.True (FDelayedDestroyQueue.IsMainThread ());
			GameObject doomed = new GameObject ("Doomed");
			Disposable disposable = new Disposable ();

			FDelayedDestroyQueue.RequestDestroy (doomed);
			FDelayedDestroyQueue.RequestDelayedDispose (disposable);
			// A request only queues the destroy: the object is still alive until a frame runs.
			Assert.True (doomed);
			EngineLoop.Step (0.1f);

			Assert.False (doomed);
			Assert.Equal (1, disposable.Disposed);
			EngineLoop.Step (0.1f);
			// The queue is emptied on the first frame, so the second frame does not dispose again.
			Assert.Equal (1, disposable.Disposed);
		}

		[Fact]
		public void An_animation_tag_of_each_kind_loads_from_xml ()
		{
			XmlElement root = Xml ("<Tags>"
				+ "<Tag Type='Attack' Time='0.5'/>"
				+ "<Tag Type='Sound' Time='0.1' Name='Swing'/>"
				+ "<Tag Type='Spawn' GOTree='Arrow' Lifespan='2' Unique='true'/>"
				+ "<Tag Type='Data' Time='0.2' Name='Damage' DataInt='7'/>"
				+ "<Tag Type='CallMethod' Time='0.3' Name='Shake' FloatParam='1.5'><StringParam Value='x'/><IntParam Value='4'/></Tag>"
				+ "<Tag Type='ImpactEffect' Time='0.4' ImpactEffectName='Dust'/>"
				+ "</Tags>");
			FAnimTag[] tags = new FAnimTag[6];
			int i = 0;
			foreach (XmlElement child in root.ChildNodes) {
				// CreateFromXml picks the tag's subclass from its Type attribute.
				tags [i++] = FAnimTag.CreateFromXml (child);
			}

			Assert.Equal (AnimTagTypes.Attack, tags [0].TagType);
			Assert.Equal (0.5f, tags [0].Time);
			Assert.Equal ("Swing", ((FAnimTagSound)tags [1]).SoundSetName);
			FAnimTagSpawn spawn = (FAnimTagSpawn)tags [2];
			Assert.Equal ("Arrow", spawn.GOTree);
			Assert.Equal (2f, spawn.Lifespan);
			Assert.True (spawn.Unique);
			// An absent ZOffset defaults to 1, and an absent DataFloat below defaults to -1.
			Assert.Equal (1f, spawn.ZOffset);
			FAnimTagData data = (FAnimTagData)tags [3];
			Assert.Equal ("Damage", data.DataName);
			Assert.Equal (7, data.DataInt);
			Assert.Equal (-1f, data.DataFloat);
			FAnimTagCallMethod call = (FAnimTagCallMethod)tags [4];
			Assert.Equal ("Shake", call.MethodName);
			// The FloatParam attribute comes first, then the child elements in document order,
			// each kept as its own type.
			Assert.Equal (new object[] { 1.5f, "x", 4 }, call.Params);
			Assert.Equal ("Dust", ((FAnimTagImpactEffect)tags [5]).ImpactEffectName);
		}

		[Fact]
		public void A_username_and_a_guild_name_are_validated_and_sanitised ()
		{
			string username = "Sir  Lance\U0001F600lot";
			Assert.Equal (Validation.ValidationStatus.Valid, Validation.ValidateAndSanitizeUsername (ref username));
			// Runs of spaces collapse to one, and the emoji is removed.
			Assert.Equal ("Sir Lancelot", username);

			string guildName = "\t The   Order ";
			Assert.Equal (Validation.ValidationStatus.Valid, Validation.ValidateAndSanitizeGuildName (ref guildName));
			// Tab and space runs collapse to a single space, but one space stays at each end.
			Assert.Equal (" The Order ", guildName);
		}

		[Fact]
		public void Stopwatch_and_perf_figures_are_logged ()
		{
			FMultiStopwatch multi = new FMultiStopwatch ("Load");
			multi.Start ("Xml");
			multi.Restart ("Xml");
			// A Start and then a Restart of the same name count as 2 calls, shown as ct=2 in the
			// log.
			multi.Stop ("Xml");
			FCumulativeStopwatch cumulative = new FCumulativeStopwatch ("Frame");
			cumulative.AddTimingInterval ("Update");
			cumulative.AddTimingInterval ("Draw");

			string log = CaptureLog (() => {
				multi.LogStopwatchData (FMultiStopwatch.Sorting.cDescending);
				cumulative.LogStopwatchData (FCumulativeStopwatch.Sorting.cAscending);
			});

			Assert.Contains ("*** BEGIN MULTI STOPWATCH SUMMARY (Load)", log);
			Assert.Matches (@"Xml,\s+t=[0-9.E-]+,\s+ct=2", log);
			Assert.Contains ("*** BEGIN CUMULATIVE STOPWATCH SUMMARY (Frame)", log);
			// The cumulative summary shows the total as 100 percent.
			Assert.Matches (@"Total : [0-9.E-]+, \(100", log);
			Assert.Matches (@"Update: [0-9.E-]+, \(", log);

			FPerfEntry perf = new FPerfEntry ();
			perf.AddElapsed (30);
			perf.AddElapsed (50);
			// The two intervals add to 80 ticks in 2 calls, with a maximum of 50. FrameEnd(1000)
			// records the frame length in Intervals[1] and resets the current frame's call count
			// to 0.
			perf.FrameEnd (1000);
			Assert.Equal (80, perf.Intervals [0].TotalTicks);
			Assert.Equal (2, perf.Intervals [0].TotalCalls);
			Assert.Equal (50, perf.Intervals [0].MaxTicks);
			Assert.Equal (1000, perf.Intervals [1].TotalFrameLengthTicks);
			Assert.Equal (0, perf.CurrentFrameCalls);
		}
	}
}
