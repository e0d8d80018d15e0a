// Stand-in for UnityEngine.Input: the touches and key presses of the current frame, fed in by a test
// or the host with Feed and FeedKey; no mouse is attached, so its buttons are never down.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static List<Touch> current = new List<Touch> ();
		private static List<Touch> fed = new List<Touch> ();
		private static List<KeyCode> keysDown = new List<KeyCode> ();
		private static List<KeyCode> keysFed = new List<KeyCode> ();

		public static bool multiTouchEnabled { get; set; }

		public static Vector3 mousePosition { get; set; }

		public static int touchCount {
			get { return current.Count; }
		}

		public static Touch GetTouch (int index)
		{
			return current [index];
		}

		public static bool GetMouseButton (int button)
		{
			return false;
		}

		public static bool GetMouseButtonDown (int button)
		{
			return false;
		}

		public static bool GetMouseButtonUp (int button)
		{
			return false;
		}

		/// <summary>Whether the key went down this frame.</summary>
		public static bool GetKeyDown (KeyCode key)
		{
			return keysDown.Contains (key);
		}

		/// <summary>Queues a key press for the next frame.</summary>
		public static void FeedKey (KeyCode key)
		{
			keysFed.Add (key);
		}

		/// <summary>Queues a touch for the next frame.</summary>
		public static void Feed (Touch touch)
		{
			fed.Add (touch);
		}

		/// <summary>At the start of a frame the touches fed since the last one become current.</summary>
		internal static void NextFrame ()
		{
			current = fed;
			fed = new List<Touch> ();
			keysDown = keysFed;
			keysFed = new List<KeyCode> ();
		}
	}
}
