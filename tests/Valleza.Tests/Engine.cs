using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace Valleza.Tests
{
	/// <summary>
	/// Starts the stand-in engine afresh for a test, in a data folder of its own, and runs its frames.
	/// </summary>
	public static class Engine
	{
		public static string Restart ()
		{
			EngineLoop.Reset ();
			string folder = Path.Combine (Path.GetTempPath (), "valleza-tests", Guid.NewGuid ().ToString ("N"));
			Directory.CreateDirectory (folder);
			Application.persistentDataPath = folder;
			return folder;
		}

		public static FApp StartApp ()
		{
			FApp app = new GameObject ("App").AddComponent<FApp> ();
			EngineLoop.Step (0.1f);
			return app;
		}

		/// <summary>Runs frames of the given length until the game time is reached.</summary>
		public static void RunUntil (float gameTime, float frame = 0.1f)
		{
			while (Time.time < gameTime) {
				EngineLoop.Step (frame);
			}
		}

		/// <summary>Runs frames, with a little real time between them, until the condition holds.</summary>
		public static void RunUntil (Func<bool> condition, float frame = 0.1f, int realSeconds = 20)
		{
			Stopwatch clock = Stopwatch.StartNew ();
			while (!condition ()) {
				Assert.True (clock.Elapsed.TotalSeconds < realSeconds, "timed out at game time " + Time.time);
				EngineLoop.Step (frame);
				Thread.Sleep (2);
			}
		}
	}
}
