/*
 * Scans every loaded object, including assets and inactive ones, to sum texture pixel areas and to
 * tally instances per type from most to fewest. The timer, logging and memory query keep no state,
 * and GetMemUsage returns 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class FMemDebug
{
	public static void SetLogUsageTimer(float timeInSeconds)
	{

	}

	public static void LogUsage()
	{

	}

	public static uint GetMemUsage()
	{
		return 0;
	}

	public static void DumpTextures()
	{
		Texture2D[] textures = Resources.FindObjectsOfTypeAll(typeof(Texture2D)) as Texture2D[];

		int totalPixels = 0;
		foreach (Texture2D texture in textures)
		{
			totalPixels += texture.width * texture.height;
		}
	}

	public static void DumpObjectCounts()
	{
		Object[] allObjects = Resources.FindObjectsOfTypeAll(typeof(Object));

		Dictionary<string, int> objectCounts = new Dictionary<string, int>();

		foreach (Object instance in allObjects)
		{
			// Keys on the full type name, so same-named types in different namespaces count
			// separately.
			string key = instance.GetType().ToString();

			if (objectCounts.ContainsKey(key))
			{
				objectCounts[key]++;
			}
			else
			{
				objectCounts[key] = 1;
			}
		}

		List<KeyValuePair<string, int>> sortedList = new List<KeyValuePair<string, int>>(objectCounts);

		sortedList.Sort
		(
			delegate(KeyValuePair<string, int> firstPair, KeyValuePair<string, int> nextPair)
			{
				// The arguments are swapped to sort descending: counts 5 and 2 put 5 first.
				return nextPair.Value.CompareTo(firstPair.Value);
			}
		);

		foreach (KeyValuePair<string, int> pair in sortedList)
		{

		}
	}

}
