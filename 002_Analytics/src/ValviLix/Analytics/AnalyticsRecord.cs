using System.Collections.Generic;

namespace ValviLix.Analytics
{
	/// <summary>
	/// A record whose values are kept by key; adding a key again replaces its value.
	/// </summary>
	public class AnalyticsRecord : IAnalyticsRecord
	{
		private Dictionary<string,object> data = new Dictionary<string,object> ();

		public AnalyticsRecord (string recordName)
		{
			RecordName = recordName;
		}

		public string RecordName { get; private set; }

		/// <summary>The values by key, to add values of other kinds to.</summary>
		public Dictionary<string,object> Data {
			get { return data; }
		}

		public Dictionary<string,object> GetData ()
		{
			return data;
		}

		IDictionary<string,object> IAnalyticsRecord.GetData ()
		{
			return data;
		}

		public void Add (string key, string value)
		{
			data [key] = value;
		}

		public void Add (string key, int value)
		{
			data [key] = value;
		}

		public void Add (string key, long value)
		{
			data [key] = value;
		}

		public void Add (string key, double value)
		{
			data [key] = value;
		}
	}
}
