namespace ValviLix.Analytics
{
	/// <summary>
	/// Records waiting to be sent, oldest first. Implementations are safe to use from two threads.
	/// </summary>
	public interface IAnalyticsRecordQueue
	{
		void Enqueue (IAnalyticsRecord record);

		/// <summary>The oldest record, removed; null when the queue is empty.</summary>
		IAnalyticsRecord Dequeue ();

		/// <summary>The oldest record, left in the queue; null when the queue is empty.</summary>
		IAnalyticsRecord Peek ();

		int Count ();

		long SizeInBytes ();
	}
}
