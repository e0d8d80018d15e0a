// Stand-in for the PlayFab SDK's internal JSON helpers.
using System.Collections.Generic;
using PlayFab.Serialization.JsonFx;

namespace PlayFab.Internal
{
	public static class Util
	{
		public static readonly JsonReaderSettings GlobalJsonReaderSettings = new JsonReaderSettings ();
	}

	public static class JsonUtil
	{
		/// <summary>The value under key as a T, or T's default when there is none.</summary>
		public static T Get<T> (Dictionary<string, object> json, string key)
		{
			object value;
			return json.TryGetValue (key, out value) && value != null ? (T)value : default(T);
		}

		public static Dictionary<string, T> GetDictionary<T> (Dictionary<string, object> json, string key)
		{
			Dictionary<string, object> value = Get<Dictionary<string, object>> (json, key);
			if (value == null) {
				return null;
			}
			Dictionary<string, T> result = new Dictionary<string, T> ();
			foreach (KeyValuePair<string, object> entry in value) {
				result [entry.Key] = (T)entry.Value;
			}
			return result;
		}
	}
}
