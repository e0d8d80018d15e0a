using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Plays the engine's part: puts FApp on a GameObject and runs frames in real time.
/// usage: dotnet run --project host [-- SECONDS]
/// </summary>
public static class Program
{
	private const int FramesPerSecond = 30;
	private const float DefaultSeconds = 20f;

	public static void Main (string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse (args [0], CultureInfo.InvariantCulture) : DefaultSeconds;
		new GameObject ("App").AddComponent<FApp> ();
		EngineLoop.Run (seconds, FramesPerSecond);
		Console.WriteLine ("Ran " + Time.frameCount + " frames, " + Time.time.ToString ("0.0", CultureInfo.InvariantCulture) + " seconds of game time.");
	}
}
