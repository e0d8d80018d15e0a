using System.Collections.Generic;

namespace ValviLix.Analytics
{
	/// <summary>
	/// A named set of values to be sent to the analytics back ends.
	/// </summary>
	public interface IAnalyticsRecord
	{
		string RecordName { get; }

		IDictionary<string,object> GetData ();

		void Add (string key, string value);

		void Add (string key, int value);

		void Add (string key, long value);

		void Add (string key, double value);
	}
}
