/*
 * Keeps a separate stopwatch for each label, so overlapping or nested sections can be timed
 * independently, and records every completed run of a label as one sample plus a running total in
 * milliseconds. Start creates a label's stopwatch on first use and starts it, and Stop records the
 * elapsed time and resets it. Restart records the same way and then starts again, or for an
 * unknown label only creates and starts one. LogStopwatchData prints each label's total and sample
 * count through FLog.FinalUnityLog. The Conditional("STOPWATCH") calls are removed unless that
 * symbol is defined at the call site, and the static overloads ignore a null instance.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;

public class FMultiStopwatch
{
    public enum Sorting
	{
		cUnsorted,
		cAscending,
		cDescending,
	}
	
    private string mStopwatchName;
	/// <summary>
	/// One stopwatch per label, created by Start or Restart and never removed.
	/// </summary>
	private Dictionary<string,Stopwatch> mStopwatches;
	/// <summary>
	/// Every sample per label; only its Count reaches the log.
	/// </summary>
	private Dictionary<string,List<double>> mSampleTimes;
	/// <summary>
	/// A label gets an entry here only together with one in mSampleTimes, since Stop and Restart
	/// always add both.
	/// </summary>
	private Dictionary<string,double> mCumulativeTimes;
	
	public FMultiStopwatch(string name)
	{
		mStopwatchName = name;
		mStopwatches = new Dictionary<string, Stopwatch>();
		mSampleTimes = new Dictionary<string, List<double>>();
		mCumulativeTimes = new Dictionary<string, double>();
	}
	
	[System.Diagnostics.Conditional("STOPWATCH")]
	public void Start(string name)
	{
		Stopwatch stopwatch = null;
		if (!mStopwatches.TryGetValue(name, out stopwatch))
		{
			stopwatch = new Stopwatch();
			mStopwatches[name] = stopwatch;
		}
		// Start on a watch that is already running has no effect, so a second Start without Stop
		// keeps measuring from the first.
		stopwatch.Start();
	}
	
	[System.Diagnostics.Conditional("STOPWATCH")]
	public static void Start(FMultiStopwatch sw, string name)
	{
		if (sw != null)
		{
			sw.Start(name);
		}
	}
	
	[System.Diagnostics.Conditional("STOPWATCH")]
	public void Stop(string name)
	{
		Stopwatch stopwatch = null;
		// An unknown label records nothing, while a second Stop on a label records a 0 ms sample,
		// because the earlier Reset zeroed the watch.
		if (mStopwatches.TryGetValue(name, out stopwatch))
		{
			stopwatch.Stop();
			
			List<double> sampleTimes = null;
			if (!mSampleTimes.TryGetValue(name, out sampleTimes))
			{
				sampleTimes = new List<double>();
				mSampleTimes[name] = sampleTimes;
			}
			double elapsed = stopwatch.Elapsed.TotalMilliseconds;
			
			sampleTimes.Add(elapsed);
			double cumulativeTime = 0;
			
			mCumulativeTimes.TryGetValue(name, out cumulativeTime);
			cumulativeTime += elapsed;
			mCumulativeTimes[name] = cumulativeTime;
			
			// Zeroing here makes the next Start measure a fresh sample instead of adding to this
			// one.
			stopwatch.Reset();
		}
	}
	
	[System.Diagnostics.Conditional("STOPWATCH")]
	public static void Stop(FMultiStopwatch sw, string name)
	{
		if (sw != null)
		{
			sw.Stop(name);
		}
	}
	
	[System.Diagnostics.Conditional("STOPWATCH")]
	public void Restart(string name)
	{
		Stopwatch stopwatch = null;
		if (mStopwatches.TryGetValue(name, out stopwatch))
		{
			stopwatch.Stop();
			
			List<double> sampleTimes = null;
			if (!mSampleTimes.TryGetValue(name, out sampleTimes))
			{
				sampleTimes = new List<double>();
				mSampleTimes[name] = sampleTimes;
			}
			double elapsed = stopwatch.Elapsed.TotalMilliseconds;
			
			sampleTimes.Add(elapsed);
			double cumulativeTime = 0f;
			
			mCumulativeTimes.TryGetValue(name, out cumulativeTime);
			cumulativeTime += elapsed;
			mCumulativeTimes[name] = cumulativeTime;
			
			stopwatch.Reset();
		}
		else
		{
			// Nothing is recorded for a new label; its first sample comes from the next Stop or
			// Restart.
			stopwatch = new Stopwatch();
			mStopwatches[name] = stopwatch;
		}
		// Both branches leave the watch running, so calling Restart("Frame") once per frame
		// records one sample per frame after the first.
		stopwatch.Start();
	}
	
	[System.Diagnostics.Conditional("STOPWATCH")]
	public static void Restart(FMultiStopwatch sw, string name)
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
		int maxLength = 0;
		foreach (KeyValuePair<string,double> pair in mCumulativeTimes)
		{
			sortedList.Add(pair);
			if (pair.Key.Length > maxLength)
			{
				maxLength = pair.Key.Length;
			}
		}
		
		// Sorting is by each label's total time.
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
		output.AppendFormat("*** BEGIN MULTI STOPWATCH SUMMARY ({0})\n", mStopwatchName);
		output.AppendLine("********************************************************************************");
		for (int i = 0; i < mCumulativeTimes.Count; ++i)
		{
			// A row such as "Draw,     t=12.5,     ct=3" means three samples totalling 12.5 ms;
			// the lookup cannot miss because every total has a sample list.
			output.AppendFormat("{0},     t={1},     ct={2}\n", sortedList[i].Key, sortedList[i].Value, mSampleTimes[sortedList[i].Key].Count);
		}
		output.AppendLine("********************************************************************************");
		output.AppendFormat("*** END MULTI STOPWATCH SUMMARY ({0})\n", mStopwatchName);
		output.AppendLine("********************************************************************************");
		FLog.FinalUnityLog(output.ToString());
		
		output = null;
		sortedList = null;
	}
	
	[System.Diagnostics.Conditional("STOPWATCH")]
	public static void LogStopwatchData(FMultiStopwatch sw, Sorting sort)
	{
		if (sw != null)
		{
			sw.LogStopwatchData(sort);
		}
	}
}
