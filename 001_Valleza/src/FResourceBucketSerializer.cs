/*
 * Writes a resource bucket as a JSON object that maps each resource index, as a string, to its
 * non-zero amount, and reads that form back into a new bucket. For example, a bucket holding 50 of
 * resource 2 is written as {"2": 50}. Maximums are not written, so a bucket read back has no caps.
 * Keys that are not integers, or are out of range, are skipped when reading.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

public class FResourceBucketSerializer : JsonConverter
{
    public FResourceBucketSerializer()
    {
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        FResourceBucket bucket = value as FResourceBucket;
        if (null == bucket)
        {
            writer.WriteNull();
            return;
        }

        Dictionary<int, float> entries = new Dictionary<int, float>(bucket.NumberResources);
        int i;
        float amt;
        for (i=0; i<bucket.NumberResources; ++i) {
            amt = bucket.GetAmount(i);
            // Zero amounts are left out, so an empty bucket is written as {}.
            if (amt != 0) {
                entries.Add(i, amt);
            }
        }

        writer.WriteStartObject();
        foreach (KeyValuePair<int, float> kvp in entries) {
            writer.WritePropertyName(kvp.Key.ToString());
            serializer.Serialize(writer, kvp.Value);
        }
        writer.WriteEndObject();
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }
        FResourceBucket bucket = new FResourceBucket();
        // The reader starts on the object's opening token; this Read moves it to the first
        // property name, or to the end of an empty object.
        bucket.Initialize();
        reader.Read();

        int resourceID = -1;
        while (reader.TokenType != JsonToken.EndObject)
        {
            string propName = (string)reader.Value;
            // Reads the value so the reader sits on it, and the loop's final Read then moves on to
            // the next property.
            decimal? amount = reader.ReadAsDecimal();
            if (Int32.TryParse(propName, out resourceID))
            {
                // Unknown indexes are dropped instead of failing the read. SetAmount also clamps
                // negative values to zero.
                if (resourceID >= 0 && resourceID < bucket.NumberResources)
                {
                    bucket.SetAmount(resourceID, (float)amount.Value);
                }
            }
            reader.Read();
        }

        return bucket;
    }

    public override bool CanConvert(Type objectType)
    {
        // Subclasses of FResourceBucket are also claimed, but ReadJson always builds a plain
        // FResourceBucket.
        return typeof(FResourceBucket).IsAssignableFrom(objectType);
    }
}
