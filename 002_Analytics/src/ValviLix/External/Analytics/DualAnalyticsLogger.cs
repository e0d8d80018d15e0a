/*
 * Copies each logged record into two queues, checking each against the same byte limit on its own,
 * so a record still reaches one queue when the other is full.
 */
using ValviLix.Analytics;

namespace ValviLix.External.Analytics
{
	public class DualAnalyticsLogger : IAnalyticsLogger
	{
		private IAnalyticsRecordQueue queue1;
		private IAnalyticsRecordQueue queue2;
		private int queueLimitInBytes;

		public DualAnalyticsLogger (IAnalyticsRecordQueue queue1, IAnalyticsRecordQueue queue2, int queueLimitInBytes)
		{
			this.queue1 = queue1;
			this.queue2 = queue2;
			this.queueLimitInBytes = queueLimitInBytes;
		}
		public void Log (IAnalyticsRecord record)
		{
			// Size is checked before enqueueing, so a queue can end up over the limit by at most
			// the size of the last record added.
			if (queue1.SizeInBytes () < queueLimitInBytes) {
				queue1.Enqueue (record);
			}
			if (queue2.SizeInBytes () < queueLimitInBytes) {
				queue2.Enqueue (record);
			}
		}
	}
}
