// Stand-in for UnityEngine.Animator: keeps the parameters the game sets; no state machine runs.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> parameters = new Dictionary<string, object> ();

		public void SetBool (string name, bool value) { parameters [name] = value; }

		public void SetFloat (string name, float value) { parameters [name] = value; }

		public void SetInteger (string name, int value) { parameters [name] = value; }
	}
}
