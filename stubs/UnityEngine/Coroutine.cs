// Stand-in for UnityEngine.Coroutine: steps a routine, one yield at a time, when what it waits on is over.
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		private readonly IEnumerator routine;
		private float resumeTime;
		private Coroutine nested;
		internal bool done;

		internal Coroutine (IEnumerator routine)
		{
			this.routine = routine;
		}

		internal bool Ready ()
		{
			object current = routine.Current;
			if (nested != null) {
				if (!nested.done && nested.Ready ()) {
					nested.Advance ();
				}
				return nested.done;
			}
			if (current is WaitForSeconds) {
				return Time.time >= resumeTime;
			}
			if (current is CustomYieldInstruction) {
				return !((CustomYieldInstruction)current).keepWaiting;
			}
			if (current is Coroutine) {
				return ((Coroutine)current).done;
			}
			// Any other yielded value resumes the routine next frame, while Unity would wait for
			// an AsyncOperation to finish.
			return true;
		}

		internal void Advance ()
		{
			nested = null;
			if (!routine.MoveNext ()) {
				done = true;
				return;
			}
			object current = routine.Current;
			if (current is WaitForSeconds) {
				resumeTime = Time.time + ((WaitForSeconds)current).seconds;
			} else if (current is IEnumerator && !(current is CustomYieldInstruction)) {
				nested = new Coroutine ((IEnumerator)current);
				nested.Advance ();
			}
		}
	}
}
