/*
 * Holds analytics records first in, first out, with a byte total that Enqueue adds to and Dequeue
 * takes from using the same SizeOf measure, so the total stays right only while queued records
 * keep their name and data. Each public method locks the queue, so the records and the total
 * change together across threads.
 */
using System.Collections.Generic;
using System.Text;

namespace ValviLix.Analytics
{
	/// <summary>
	/// A queue held in memory. Its size counts the UTF-8 bytes of each record's name, keys and values.
	/// </summary>
	public class InMemoryAnalyticsRecordQueue : IAnalyticsRecordQueue
	{
		private Queue<IAnalyticsRecord> records = new Queue<IAnalyticsRecord> ();
		private long size;

		public void Enqueue (IAnalyticsRecord record)
		{
			lock (records) {
				records.Enqueue (record);
				size += SizeOf (record);
			}
		}

		public IAnalyticsRecord Dequeue ()
		{
			lock (records) {
				if (records.Count == 0) {
					return null;
				}
				IAnalyticsRecord record = records.Dequeue ();
				size -= SizeOf (record);
				return record;
			}
		}

		public IAnalyticsRecord Peek ()
		{
			lock (records) {
				return records.Count == 0 ? null : records.Peek ();
			}
		}

		public int Count ()
		{
			lock (records) {
				return records.Count;
			}
		}

		public long SizeInBytes ()
		{
			lock (records) {
				return size;
			}
		}

		private static long SizeOf (IAnalyticsRecord record)
		{
			long bytes = Encoding.UTF8.GetByteCount (record.RecordName ?? "");
			foreach (KeyValuePair<string,object> entry in record.GetData ()) {
				// A null name or null value counts as 0 bytes, and non-string values are measured
				// by their ToString text: a record named "ab" with one entry "k" → 5 measures 2 +
				// 1 + 1 = 4 bytes.
				bytes += Encoding.UTF8.GetByteCount (entry.Key) + Encoding.UTF8.GetByteCount (entry.Value == null ? "" : entry.Value.ToString ());
			}
			return bytes;
		}
	}
}
