using ValviLix.Analytics;

namespace ValviLix.External.Analytics
{
	/// <summary>
	/// Hands the records of a queue to a sender, one at a time. The sender answers through Process:
	/// Dequeue drops the sent record and goes on with the next one on the next frame, Retry keeps it
	/// and tries again after RETRY_DELAY seconds.
	/// </summary>
	public class Dispatcher : ITask
	{
		private const int RETRY_DELAY = 30; // seconds

		private IAnalyticsSender sender;
		private IAnalyticsRecordQueue queue;
		private Scheduler scheduler;
		private IAnalyticsRecordSerializer serializer;
		private bool sending;

		public Dispatcher (IAnalyticsSender sender, IAnalyticsRecordQueue queue, Scheduler scheduler, IAnalyticsRecordSerializer serializer)
		{
			this.sender = sender;
			this.queue = queue;
			this.scheduler = scheduler;
			this.serializer = serializer;
		}

		public void Run ()
		{
			if (sending) {
				return;
			}
			IAnalyticsRecord record = queue.Peek ();
			if (record == null) {
				// A line that cannot be read back is dropped, so it does not hold up the rest.
				if (queue.Count () > 0) {
					queue.Dequeue ();
				}
				return;
			}
			sending = true;
			LogEmitter.Debug ("Dispatching to " + sender.GetType ().Name + ": " + serializer.Serialize (record));
			sender.Send (record);
		}

		public void Process (DispatcherHandlerInstructions instruction)
		{
			sending = false;
			if (instruction == DispatcherHandlerInstructions.Dequeue) {
				queue.Dequeue ();
				if (queue.Count () > 0) {
					scheduler.Schedule (this, 0);
				}
			} else {
				LogEmitter.Debug ("Send failed; retrying in " + RETRY_DELAY + " seconds");
				scheduler.Schedule (this, RETRY_DELAY);
			}
		}
	}
}
