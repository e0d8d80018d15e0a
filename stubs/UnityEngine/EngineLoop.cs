// Stand-in for the engine's player loop: runs the frames of every live GameObject. The host drives it.
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
	public static class EngineLoop
	{
		private static readonly List<System.Action> nextFrame = new List<System.Action> ();

		/// <summary>Has the next frame run the action, on the frame loop's thread; any thread may hand one in.</summary>
		internal static void RunOnNextFrame (System.Action action)
		{
			lock (nextFrame) {
				nextFrame.Add (action);
			}
		}

		/// <summary>
		/// One frame: time moves on by deltaTime, what other threads handed in runs, then each enabled behaviour, then
		/// each one's LateUpdate.
		/// </summary>
		public static void Step (float deltaTime)
		{
			Time.Advance (deltaTime);
			Input.NextFrame ();
			System.Action[] handedIn;
			lock (nextFrame) {
				handedIn = nextFrame.ToArray ();
				nextFrame.Clear ();
			}
			foreach (System.Action action in handedIn) {
				action ();
			}
			ForEachBehaviour (true, behaviour => behaviour.RunFrame ());
			ForEachBehaviour (true, behaviour => behaviour.Invoke ("LateUpdate"));
			Object.DestroyPending ();
		}

		/// <summary>
		/// The device sends the game to the background (true) or brings it back (false): every behaviour hears of it
		/// through OnApplicationFocus and OnApplicationPause, in the order the engine calls them.
		/// </summary>
		public static void Pause (bool paused)
		{
			ForEachBehaviour (false, behaviour => {
				if (paused) {
					behaviour.Invoke ("OnApplicationFocus", false);
					behaviour.Invoke ("OnApplicationPause", true);
				} else {
					behaviour.Invoke ("OnApplicationPause", false);
					behaviour.Invoke ("OnApplicationFocus", true);
				}
			});
		}

		/// <summary>Each live behaviour; with activeOnly, only the enabled ones of active objects.</summary>
		private static void ForEachBehaviour (bool activeOnly, System.Action<MonoBehaviour> action)
		{
			foreach (GameObject go in GameObject.All.ToArray ()) {
				if (go.destroyed || (activeOnly && !go.activeInHierarchy)) {
					continue;
				}
				foreach (Component component in go.components.ToArray ()) {
					MonoBehaviour behaviour = component as MonoBehaviour;
					if (behaviour != null && !behaviour.destroyed && (!activeOnly || behaviour.enabled)) {
						action (behaviour);
					}
				}
			}
		}

		/// <summary>Runs frames at a fixed rate in real time for the given number of seconds.</summary>
		public static void Run (float seconds, int framesPerSecond)
		{
			float frame = 1f / framesPerSecond;
			Stopwatch clock = Stopwatch.StartNew ();
			for (int i = 1; i <= seconds * framesPerSecond; i++) {
				Step (frame);
				int wait = (int)(i * frame * 1000 - clock.ElapsedMilliseconds);
				if (wait > 0) {
					Thread.Sleep (wait);
				}
			}
		}

		/// <summary>Ends every object and sets time back to zero, as a new start of the engine would.</summary>
		public static void Reset ()
		{
			Object.DestroyPending ();
			foreach (GameObject go in GameObject.All) {
				go.destroyed = true;
				foreach (Component component in go.components) {
					component.destroyed = true;
				}
			}
			GameObject.All.Clear ();
			Time.Reset ();
			Input.NextFrame ();
			Input.NextFrame ();
		}
	}
}
