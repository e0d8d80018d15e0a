// Stand-in for UnityEngine.Time: game time, advanced by the frame loop.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// Starts at first use here; Unity counts from app launch.
		/// </summary>
		private static readonly Stopwatch clock = Stopwatch.StartNew ();

		public static float time { get; private set; }

		public static float deltaTime { get; private set; }

		public static float timeScale { get; set; } = 1f;

		public static int frameCount { get; private set; }

		public static float realtimeSinceStartup {
			get { return (float)clock.Elapsed.TotalSeconds; }
		}

		internal static void Advance (float seconds)
		{
			deltaTime = seconds * timeScale;
			time += deltaTime;
			frameCount++;
		}

		internal static void Reset ()
		{
			time = deltaTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
