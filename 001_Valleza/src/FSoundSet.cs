/*
 * Plays one sound from a named set loaded from XML, choosing entries by weighted random pick,
 * fixed cycle or reshuffled cycle. LoadXml reads the set's attributes and its Sound child
 * elements, keeps the total weight of accepted entries, and primes the cycle index. PlayAtPoint
 * applies a minimum interval between plays, picks an entry through Select and plays it with the
 * set's volume, pitch and attenuation settings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class FSoundSet
{
	public enum SelectType
	{
		Random,
		Cycle,
		ShuffledCycle,
	}

	public string Name;
	public List<FSoundSetEntry> Entries = new List<FSoundSetEntry>();
	protected SelectType mSelectType;
	
	protected int mCurrentIndex;

	protected int mTotalWeight;

	public FSoundPlaybackInfo PlaybackInfo = new FSoundPlaybackInfo();

	public float MinTimeBetweenPlays = 0.01f;
	/// <summary>
	/// Negative infinity lets the first call to PlayAtPoint pass the interval check.
	/// </summary>
	protected float mLastTimePlayed = float.NegativeInfinity;
	
	public FSoundSet()
	{
		
	}
	
	public bool LoadXml(XmlElement xmlRoot)
	{
		Name = xmlRoot.GetAttribute("Name");
		
		FUtil.EnumTryParse(xmlRoot.GetAttribute("SelectType"), ref mSelectType);

		MinTimeBetweenPlays = xmlRoot.GetAttrib("MinTimeBetweenPlays", MinTimeBetweenPlays);
		
		PlaybackInfo.LoadXml(xmlRoot);
		
		foreach (XmlNode node in xmlRoot.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element)
			{
				continue;
			}
			
			switch (node.Name)
			{
			case "Sound":
				FSoundSetEntry entry = new FSoundSetEntry();
				bool success = entry.LoadXml(node as XmlElement);
				
				if (success)
				{
					Entries.Add(entry);
					mTotalWeight += entry.Weight;
				}
				break;
			}
		}
	
		// Starting at Count makes the first SelectCycle call roll over to index 0, so a shuffled
		// cycle shuffles before its first play.
		mCurrentIndex = Entries.Count;
		
		return true;
	}

	protected FSoundSetEntry SelectRandom()
	{
		// Weights 2 and 3 give cumulative totals 2 then 5, so a pick of 0 or 1 returns the first
		// entry and a pick of 2 to 4 returns the second.
		int pick = FRandom.Generic.RangeInt(0, mTotalWeight - 1);

		int cumulativeWeight = 0;

		foreach (FSoundSetEntry entry in Entries)
		{
			cumulativeWeight += entry.Weight;

			if (pick < cumulativeWeight)
			{
				return entry;
			}
		}

		// should never get here
		return null;
	}

	protected FSoundSetEntry SelectCycle(bool shuffleOnRollover)
	{
		mCurrentIndex++;
		
		if (mCurrentIndex >= Entries.Count)
		{
			// The swap draws the new first entry from indices below the last one, so the entry
			// just played at the end cannot come first again straight after rollover.
			if (shuffleOnRollover && Entries.Count > 2)
			{
				int swapIndex = (int)FRandom.Generic.RangeUInt(0, (uint)(Entries.Count - 2));
				FSoundSetEntry swapTemp = Entries[swapIndex];
				Entries [swapIndex] = Entries [0];
				Entries [0] = swapTemp;
				
				
				FUtil.Shuffle(Entries, 1, -1);
			}
			
			
			mCurrentIndex = 0;
		}
		
		return Entries[mCurrentIndex];
	}
	
	protected FSoundSetEntry Select()
	{
		switch (mSelectType)
		{
		case SelectType.Random:
			return SelectRandom();
						
		case SelectType.Cycle:
			return SelectCycle(false);
			
		case SelectType.ShuffledCycle:
			return SelectCycle(true);
		}

		return null;
	}

	public FAudioHelper PlayAtPoint(Vector3 position, float parentVolume = 1.0f, float parentPitch = 1.0f, bool looping = false, bool selfDestruct = true)
	{
		if (Entries.Count <= 0)
		{
			return null;
		}

		float sinceLastPlayed = Time.time - mLastTimePlayed;
		if (sinceLastPlayed < MinTimeBetweenPlays)
		{
			return null;
		}

		FSoundSetEntry entry = Select();

		if (entry == null)
		{
			return null;
		}

		FAudioHelper ret = entry.PlayAtPoint(position, PlaybackInfo.GetVolume(parentVolume), PlaybackInfo.GetPitch(parentPitch), looping, selfDestruct, PlaybackInfo.InWorld, PlaybackInfo.MinAttenuateDistance, PlaybackInfo.MaxAttenuateDistance);

		if (ret == null)
		{
			return null;
		}

		// The time is recorded only after a successful play, so a failed play does not start the
		// interval.
		mLastTimePlayed = Time.time;
		return ret;
	}
}
