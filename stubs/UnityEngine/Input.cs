// Stand-in for UnityEngine.Input: the touches of the current frame, fed in by a test or the host
// with Feed; no mouse is attached, so its buttons are never down.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static List<Touch> current = new List<Touch> ();
		private static List<Touch> fed = new List<Touch> ();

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
		}
	}
}
