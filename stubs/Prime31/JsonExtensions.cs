// Stand-in for Prime31's JSON string extensions; Newtonsoft.Json does the parsing.
using System.Collections.Generic;
using Newtonsoft.Json;

public static class JsonExtensions
{
	/// <summary>The JSON object in the string, or null when it holds none.</summary>
	public static Dictionary<string, object> dictionaryFromJson (this string json)
	{
		try {
			return JsonConvert.DeserializeObject<Dictionary<string, object>> (json);
		} catch (JsonException) {
			return null;
		}
	}
}
