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

		/// <summary>
		/// The stand-in for the game's server that the game signs in to, on a free port of the test run's own.
		/// </summary>
		public static GameServer.GameServer Server;

		/// <summary>Starts FApp, its server session going to the given address or else to Server.</summary>
		public static FApp StartApp (string serverUri = null)
		{
			if (Server == null) {
				Server = new GameServer.GameServer (0);
			}
			FApp.ReadConfig ();
			FConfig.VallezaServerString = "VALLEZA;" + (serverUri ?? Server.Uri);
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
