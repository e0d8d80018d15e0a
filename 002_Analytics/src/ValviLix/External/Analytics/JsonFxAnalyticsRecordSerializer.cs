/*
 * Turns an analytics record into a JSON object with "RecordName" and "Data" fields through JsonFx,
 * and parses that JSON back into a record. Serialize wraps the record in a TempContainer whose
 * WriteJson emits both fields by hand. Deserialize reads the text into a dictionary, fills a
 * TempContainer through JsonUtil, then copies each data entry into a new AnalyticsRecord by its
 * runtime type. Any exception during parsing is swallowed and turned into a null result.
 */
using System;
using ValviLix.Analytics;
using System.Collections.Generic;

namespace ValviLix.External.Analytics
{
	public class JsonFxAnalyticsRecordSerializer : IAnalyticsRecordSerializer
	{
		private const string tempRecordNameKey = "valvilix-sdk-temp-record-name";

		public string Serialize (IAnalyticsRecord record)
		{
			// The cast needs GetData to return a Dictionary<string,object>; any other dictionary
			// type throws InvalidCastException here.
			return PlayFab.Serialization.JsonFx.JsonWriter.Serialize (new TempContainer { 
				RecordName = record.RecordName,
				Data = (Dictionary<string,object>)record.GetData ()
			});
		}

		public IAnalyticsRecord Deserialize (string recordString)
		{
			Dictionary<string,object> recordResult = null;
			TempContainer tmp = null;

			try {
				recordResult = (Dictionary<string,object>)PlayFab.Serialization.JsonFx.JsonReader.Deserialize (recordString, PlayFab.Internal.Util.GlobalJsonReaderSettings); 
				tmp = new TempContainer ();
				tmp.Deserialize (recordResult);
				return populateAnalyticsRecordFromTempContainer (tmp);

			} catch (Exception) {
			}

			// Reached only when something in the try block threw, for example malformed JSON or a
			// root value that is not an object, so callers must handle null.
			return null;
		}

		private IAnalyticsRecord populateAnalyticsRecordFromTempContainer (TempContainer tmp)
		{
			IAnalyticsRecord record = new AnalyticsRecord (tmp.RecordName);
			foreach (KeyValuePair<string,object> entry in tmp.Data) {
				// Nulls are handled first because GetType on a null value would throw; they are
				// stored as a null string.
				if (entry.Value == null) {
					record.Add (entry.Key, (string)null);
					continue;
				}
				Type t = entry.Value.GetType ();
				// Only the listed type codes are copied; values such as booleans or nested objects
				// fall to default and are left out of the rebuilt record.
				switch (Type.GetTypeCode (t)) {
				case TypeCode.Double:
					record.Add (entry.Key, (double)entry.Value);
					break;
				case TypeCode.Int32:
					record.Add (entry.Key, (Int32)entry.Value);
					break;
				case TypeCode.Int64:
					record.Add (entry.Key, (Int64)entry.Value);
					break;
				case TypeCode.String:
					record.Add (entry.Key, (String)entry.Value);
					break;
				case TypeCode.UInt16:
					record.Add (entry.Key, (int)entry.Value);
					break;
				case TypeCode.UInt32:
					record.Add (entry.Key, (int)entry.Value);
					break;
				case TypeCode.UInt64:
					record.Add (entry.Key, (int)entry.Value);
					break;
				case TypeCode.Int16:
					record.Add (entry.Key, (int)entry.Value);
					break;
				default:
					break;
				}
			}

			return record;
		}

		/// <summary>
		/// Base serializer for the analytics record serializer
		/// </summary>
		private abstract class JsonSerializable : PlayFab.Serialization.JsonFx.IJsonSerializable
		{
			/// <summary>
			/// Both JsonFx hooks throw by default; reading goes through Deserialize(Dictionary)
			/// instead, and only TempContainer overrides WriteJson.
			/// </summary>
			public virtual void ReadJson (PlayFab.Serialization.JsonFx.JsonReader reader)
			{
				throw new NotSupportedException ("The method or operation is not supported.");
			}

			public virtual void WriteJson (PlayFab.Serialization.JsonFx.JsonWriter writer)
			{
				throw new NotSupportedException ("The method or operation is not supported.");
			}

			public abstract void Deserialize (Dictionary<string,object> json);
		}

		/// <summary>
		/// Shape of the stored JSON; the property names written in WriteJson must match the keys
		/// read in Deserialize or round trips lose data.
		/// </summary>
		private class TempContainer : JsonSerializable
		{
			public string RecordName { get; set; }

			public Dictionary<string,object> Data { get; set; }

			public override void WriteJson (PlayFab.Serialization.JsonFx.JsonWriter writer)
			{
				writer.Writer.Write ('{');
				writer.WriteObjectProperty ("RecordName", RecordName);
				writer.Writer.Write (',');
				writer.WriteObjectProperty ("Data", Data);
				writer.Writer.Write ('}');
			}

			public override void Deserialize (Dictionary<string,object> json)
			{
				RecordName = PlayFab.Internal.JsonUtil.Get<String> (json, "RecordName");
				Data = PlayFab.Internal.JsonUtil.GetDictionary<object> (json, "Data");
			}
		}
	}
}
