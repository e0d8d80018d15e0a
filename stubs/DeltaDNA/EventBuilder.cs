// Stand-in for the DeltaDNA SDK's event parameters: keeps what it is given.
using System.Collections.Generic;

namespace DeltaDNA
{
	public class EventBuilder
	{
		public readonly Dictionary<string, object> Params = new Dictionary<string, object> ();

		public EventBuilder AddParam (string key, object value)
		{
			Params [key] = value;
			return this;
		}
	}
}
