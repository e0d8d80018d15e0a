namespace ValviLix.Analytics
{
	public static class AnalyticsRecordQueueMerge
	{
		/// <summary>
		/// Moves every record of one queue, oldest first, to the end of the other.
		/// </summary>
		public static void Merge (IAnalyticsRecordQueue from, IAnalyticsRecordQueue to)
		{
			while (from.Count () > 0) {
				to.Enqueue (from.Dequeue ());
			}
		}
	}
}
