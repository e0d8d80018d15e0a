/*
 * Unity component that runs a single task once its due time passes and then re-arms it by a
 * recurring interval, checked once per frame in Update.
 */
using UnityEngine;

namespace ValviLix.External.Analytics
{
	public class Scheduler : MonoBehaviour
	{
		ITask task;
		/// <summary>
		/// -1 means nothing is scheduled; Update skips the task while this holds.
		/// </summary>
		private float timeOfNextDispatch = -1f;
		private float recurringFrequency = -1f;

		void Start ()
		{
		}

		public void Schedule (ITask task, int initialDelay, int recurringFrequency)
		{
			this.task = task;
			this.timeOfNextDispatch = Time.time + initialDelay;
			this.recurringFrequency = recurringFrequency;
		}

		public void Schedule (ITask task, int delay)
		{
			this.task = task;
			this.timeOfNextDispatch = Time.time + delay;
		}

		void Update ()
		{
			if (this.timeOfNextDispatch != -1f && Time.time > this.timeOfNextDispatch) {
				LogEmitter.Debug ("Invoking dispatcher. Scheduled next invocation in " + this.recurringFrequency + " seconds");
				// The next time is set before Run, so a task that calls Schedule during Run
				// overrides this value.
				this.timeOfNextDispatch = Time.time + this.recurringFrequency;
				task.Run ();
			}
		}
	}
}
