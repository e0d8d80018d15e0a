/*
 * Times back-to-back intervals of one always-running stopwatch and charges each interval to a
 * label, keeping per-label and overall totals in milliseconds. Timing starts in the constructor,
 * and each AddTimingInterval call closes the interval since the previous call (or construction or
 * Restart) and opens the next. LogStopwatchData prints every label's total and its share of the
 * overall total through FLog.FinalUnityLog. Calls to the Conditional("STOPWATCH") methods are
 * removed by the compiler unless that symbol is defined where they are called, and the static
 * overloads do nothing for a null instance.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;

public class FCumulativeStopwatch
{
    public enum Sorting
	{
		cUnsorted,
		cAscending,
		cDescending,
	}
	
    private string mStopwatchName;
	private Stopwatch mStopwatch;
	private Dictionary<string,double> mCumulativeTimes;
	/// <summary>
	/// Sum of every recorded interval, so it equals the sum of the values in mCumulativeTimes.
	/// </summary>
	private double mCumulativeTime;
	
	public FCumulativeStopwatch(string name)
	{
		mStopwatchName = name;
		mStopwatch = new Stopwatch();
		mCumulativeTimes = new Dictionary<string, double>();
		mCumulativeTime = 0f;
		// The first AddTimingInterval therefore covers the time since this object was created.
		mStopwatch.Start();
	}
	
	[System.Diagnostics.Conditional("STOPWATCH")]
	public void AddTimingInterval(string str)
	{
		mStopwatch.Stop();
		double elapsed = mStopwatch.Elapsed.TotalMilliseconds;
		mCumulativeTime += elapsed;
		double time = 0;
		// TryGetValue leaves time at 0 for a new label, so a first 3.5 ms interval for "A" stores
		// 3.5 and a second 1.5 ms one stores 5.0.
		mCumulativeTimes.TryGetValue(str, out time);
		mCumulativeTimes[str] = time + elapsed;
		// The watch stays stopped during the bookkeeping above, so that work is charged to no
		// label.
		mStopwatch.Reset();
		mStopwatch.Start();
	}
	
	[System.Diagnostics.Conditional("STOPWATCH")]
	public static void AddTimingInterval(FCumulativeStopwatch sw, string str)
	{
		if (sw != null)
		{
			sw.AddTimingInterval(str);
		}
	}
	
	[System.Diagnostics.Conditional("STOPWATCH")]
	public void Restart(string name)
	{
		mStopwatchName = name;
		// Drops all labels and totals; the next interval is measured from here.
		mCumulativeTimes.Clear();
		mCumulativeTime = 0f;
		mStopwatch.Reset();
		mStopwatch.Start();
	}
	
	[System.Diagnostics.Conditional("STOPWATCH")]
	public static void Restart(FCumulativeStopwatch sw, string name)
	{
		if (sw != null)
		{
			sw.Restart(name);
		}
	}
	
	[System.Diagnostics.Conditional("STOPWATCH")]
	public void LogStopwatchData(Sorting sort)
	{
		StringBuilder output = new StringBuilder();
			
		List<KeyValuePair<string,double>> sortedList = new List<KeyValuePair<string, double>>(mCumulativeTimes.Count);
		// Length of the longest label, used to pad names so the colons line up.
		int maxLength = 0;
		foreach (KeyValuePair<string,double> pair in mCumulativeTimes)
		{
			sortedList.Add(pair);
			if (pair.Key.Length > maxLength)
			{
				maxLength = pair.Key.Length;
			}
		}
		
		// With cUnsorted the rows keep the dictionary's enumeration order.
		if (sort == Sorting.cAscending)
		{
			sortedList.Sort(delegate(KeyValuePair<string,double> a, KeyValuePair<string,double> b)
			                {
								if (a.Value < b.Value)
								{
									return -1;
								}
								else if (a.Value > b.Value)
								{
									return 1;
								}
								return 0;
			                });
		}
		else if (sort == Sorting.cDescending)
		{
			sortedList.Sort(delegate(KeyValuePair<string,double> a, KeyValuePair<string,double> b)
			                {
								if (a.Value < b.Value)
								{
									return 1;
								}
								else if (a.Value > b.Value)
								{
									return -1;
								}
								return 0;
			                });
		}
		output.AppendLine("********************************************************************************");
		output.AppendFormat("*** BEGIN CUMULATIVE STOPWATCH SUMMARY ({0})\n", mStopwatchName);
		output.AppendLine("********************************************************************************");
		
		// P2 prints a ratio as a percentage with two decimals, so a 25 ms label against a 100 ms
		// total prints 25.00 percent.
		output.AppendFormat("{0}: {1}, ({2:P2})\n", "Total".PadRight(maxLength), mCumulativeTime, mCumulativeTime / mCumulativeTime);
		for (int i = 0; i < mCumulativeTimes.Count; ++i)
		{
			output.AppendFormat("{0}: {1}, ({2:P2})\n", sortedList[i].Key.PadRight(maxLength), sortedList[i].Value, sortedList[i].Value / mCumulativeTime);
		}
		output.AppendLine("********************************************************************************");
		output.AppendFormat("*** END CUMULATIVE STOPWATCH SUMMARY ({0})\n", mStopwatchName);
		output.AppendLine("********************************************************************************");
		// The whole report goes out as a single log call.
		FLog.FinalUnityLog(output.ToString());
		
		output = null;
		sortedList = null;
	}
	
	[System.Diagnostics.Conditional("STOPWATCH")]
	public static void LogStopwatchData(FCumulativeStopwatch sw, Sorting sort)
	{
		if (sw != null)
		{
			sw.LogStopwatchData(sort);
		}
	}
}
