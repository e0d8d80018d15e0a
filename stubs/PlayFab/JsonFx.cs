// Stand-in for the JsonFx JSON reader and writer that the PlayFab SDK carries; Newtonsoft.Json does the work.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlayFab.Serialization.JsonFx
{
	/// <summary>A type that writes (and may read) its own JSON.</summary>
	public interface IJsonSerializable
	{
		void WriteJson (JsonWriter writer);
	}

	public class JsonReaderSettings
	{
	}

	public class JsonReader
	{
		/// <summary>Objects come back as Dictionary&lt;string,object&gt;, arrays as object[], whole numbers as int or long.</summary>
		public static object Deserialize (string value, JsonReaderSettings settings)
		{
			return ToValue (JToken.Parse (value));
		}

		private static object ToValue (JToken token)
		{
			switch (token.Type) {
			case JTokenType.Object:
				return ((JObject)token).Properties ().ToDictionary (p => p.Name, p => ToValue (p.Value));
			case JTokenType.Array:
				return token.Select (ToValue).ToArray ();
			case JTokenType.Integer:
				long number = token.Value<long> ();
				return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
			case JTokenType.Null:
				return null;
			default:
				return ((JValue)token).Value;
			}
		}
	}

	public class JsonWriter
	{
		public TextWriter Writer { get; private set; }

		public JsonWriter (TextWriter writer)
		{
			Writer = writer;
		}

		public static string Serialize (object value)
		{
			StringWriter text = new StringWriter ();
			new JsonWriter (text).Write (value);
			return text.ToString ();
		}

		public void Write (object value)
		{
			IJsonSerializable serializable = value as IJsonSerializable;
			if (serializable != null) {
				serializable.WriteJson (this);
			} else {
				Writer.Write (JsonConvert.SerializeObject (value));
			}
		}

		public void WriteObjectProperty (string key, object value)
		{
			Writer.Write (JsonConvert.ToString (key));
			Writer.Write (':');
			Write (value);
		}
	}
}
