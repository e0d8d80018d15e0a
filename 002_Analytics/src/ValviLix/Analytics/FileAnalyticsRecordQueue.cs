using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ValviLix.Analytics
{
	/// <summary>
	/// A queue kept in a file, one serialized record a line, so it survives a restart.
	/// </summary>
	public class FileAnalyticsRecordQueue : IAnalyticsRecordQueue
	{
		private string path;
		private IAnalyticsRecordSerializer serializer;
		private List<string> lines;

		public FileAnalyticsRecordQueue (string folder, string name, IAnalyticsRecordSerializer serializer)
		{
			this.path = Path.Combine (folder, name);
			this.serializer = serializer;
			lines = File.Exists (path) ? File.ReadAllLines (path).Where (line => line.Length > 0).ToList () : new List<string> ();
		}

		public void Enqueue (IAnalyticsRecord record)
		{
			string line = serializer.Serialize (record);
			lock (lines) {
				lines.Add (line);
				File.AppendAllText (path, line + "\n");
			}
		}

		/// <summary>Removes the oldest line; its record is null if the line could not be read back.</summary>
		public IAnalyticsRecord Dequeue ()
		{
			lock (lines) {
				if (lines.Count == 0) {
					return null;
				}
				string line = lines [0];
				lines.RemoveAt (0);
				File.WriteAllLines (path, lines);
				return serializer.Deserialize (line);
			}
		}

		public IAnalyticsRecord Peek ()
		{
			lock (lines) {
				return lines.Count == 0 ? null : serializer.Deserialize (lines [0]);
			}
		}

		public int Count ()
		{
			lock (lines) {
				return lines.Count;
			}
		}

		public long SizeInBytes ()
		{
			lock (lines) {
				return lines.Sum (line => Encoding.UTF8.GetByteCount (line) + 1L);
			}
		}
	}
}
