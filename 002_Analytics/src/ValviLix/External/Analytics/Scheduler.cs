using UnityEngine;

namespace ValviLix.External.Analytics
{
	public class Scheduler : MonoBehaviour
	{
		ITask task;
		/// <summary>
		/// A value of -1 means nothing is scheduled yet.
		/// </summary>
		private float timeOfNextDispatch = -1f;
		private float reoccuringFrequency = -1f;

		void Start ()
		{
		}

		public void Schedule (ITask task, int initialDelay, int reoccuringFrequency)
		{
			this.task = task;
			this.timeOfNextDispatch = Time.time + initialDelay;
			this.reoccuringFrequency = reoccuringFrequency;
		}

		/// <summary>
		/// Keeps the existing recurring frequency.
		/// </summary>
		public void Schedule (ITask task, int delay)
		{
			this.task = task;
			this.timeOfNextDispatch = Time.time + delay;
		}

		void Update ()
		{
			// Uses Time.time, so dispatches pause while timeScale is zero.
			if (this.timeOfNextDispatch != -1f && Time.time > this.timeOfNextDispatch) {
				LogEmitter.Debug ("Invoking dispatcher. Scheduled next invocation in " + this.reoccuringFrequency + " seconds");
				// The next time is set before Run, so a task can reschedule itself.
				this.timeOfNextDispatch = Time.time + this.reoccuringFrequency;
				task.Run ();
			}
		}
	}
}
