/*
 * Loads a campaign definition from an XML asset into a list of regions and a set of shared upgrade
 * and smith defaults. It then lets callers find a level across all regions by key, filename,
 * numeric id or story index. LoadXml(string) fetches the asset, and LoadXml(XmlElement) resets the
 * defaults and parses the GenericData and Region children. PostLoad then hands this manager to
 * every loaded region. Lookups search regions in load order and return the first match, and the
 * level-name lists are built lazily from the loaded regions, so a load must happen before they are
 * read.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class FCampaignManager
{
	/// <summary>
	/// Static, so every manager shares one counter; LoadXml resets it to zero and NumberLevels
	/// reports it.
	/// </summary>
	public static int mNextID = 0;
	protected List<FRegion> mRegions;
	protected string mFilename;

	protected List<string> mFVPLevelNames;
	protected List<string> mBattlegroundLevelNames;

	public FCampaignManager()
	{
	}
	
	#region Properties
	public int NumberLevels
	{
		get { return mNextID; }
	}
	
	public List<FRegion> Regions
	{
		get { return mRegions; }
	}
	
	public int DefaultUpgradeBuildTimeSeconds
	{
		get; set;
	}

	public int DefaultUpgradeSecondsPerGold
	{
		get; set;
	}

	public int DefaultUpgradeMaxGold
	{
		get; set;
	}

	public int DefaultSmithSeconds
	{
		get; set;
	}

	public string DefaultSmithLoot
	{
		get; set;
	}

	public int DefaultUpgradeCost
	{
		get; set;
	}

	public List<string> FVPLevelNames
	{
		get
		{
			// Built once on first read and not cleared by LoadXml, so a later reload keeps the
			// names gathered at that first read; mRegions must already be loaded.
			if(mFVPLevelNames == null)
			{
				mFVPLevelNames = new List<string>();
				for(int iRegion = 0; iRegion < mRegions.Count; iRegion++)
				{
					FRegion region = mRegions[iRegion];
					for(int iLevel =0; iLevel < region.Levels.Count; iLevel++)
					{
						FCampaignLevel level = region.Levels[iLevel];
						if(level.HasFVPWinLevel)
						{
							mFVPLevelNames.Add(region.Levels[iLevel].AlternateKey);
						}
					}
				}
			}

			return mFVPLevelNames;
		}
	}

	public List<string> BattlegroundLevelNames
	{
		get
		{
			// Same lazy rule as FVPLevelNames, collecting the keys of battleground levels instead.
			if(mBattlegroundLevelNames == null)
			{
				mBattlegroundLevelNames = new List<string>();
				for(int iRegion = 0; iRegion < mRegions.Count; iRegion++)
				{
					FRegion region = mRegions[iRegion];
					for(int iLevel =0; iLevel < region.Levels.Count; iLevel++)
					{
						FCampaignLevel level = region.Levels[iLevel];
						if(level.IsBattlegroundLevel)
						{
							mBattlegroundLevelNames.Add(region.Levels[iLevel].AlternateKey);
						}
					}
				}
			}

			return mBattlegroundLevelNames;
		}
	}
	#endregion
	
	public static FCampaignManager CreateFromXmlFile(string filename)
	{
		FCampaignManager manager = new FCampaignManager();
		
		manager.LoadXml(filename);
		
		return manager;
	}
	
	public bool LoadXml(string filename)
	{
		mFilename = filename;
		
		XmlElement rootNode = FUtil.LoadXmlAsset(filename);
		if (rootNode == null)
		{
			return false;
		}

		// PostLoad runs only when the element parse returns true, so regions are linked back to
		// this manager only after a successful parse.
		if(!LoadXml(rootNode))
		{
			return false;
		}

		PostLoad();
		
		return true;
	}

	protected void PostLoad()
	{
		for(int iRegion = 0; iRegion < mRegions.Count; iRegion++)
		{
			mRegions[iRegion].PostLoad(this);
		}
	}

	public bool LoadXml(XmlElement root)
	{
		// Resetting regions, the id counter and every default before reading makes a reload start
		// clean: a file without GenericData ends up with 30, 5, 100, 3600, empty loot and 3000.
		mRegions = new List<FRegion>();
		mNextID = 0;
		
		DefaultUpgradeBuildTimeSeconds = 30;
		DefaultUpgradeSecondsPerGold = 5;
		DefaultUpgradeMaxGold = 100;
		DefaultSmithSeconds = 3600;
		DefaultSmithLoot = "";
		DefaultUpgradeCost = 3000;
		
		bool success = true;
		
		foreach (XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element)
			{
				continue;
			}
			XmlElement child = (XmlElement)node;
			
			if (child.Name == "GenericData")
			{
				// Each attribute missing from GenericData falls back to the same value set above;
				// if several GenericData elements appear, the last one wins.
				DefaultUpgradeBuildTimeSeconds = child.GetAttrib("DefaultUpgradeBuildTimeSeconds", 30);
				DefaultUpgradeSecondsPerGold = child.GetAttrib("DefaultUpgradeSecondsPerGold", 5);
				DefaultUpgradeMaxGold = child.GetAttrib("DefaultUpgradeMaxGold", 100);
				DefaultSmithSeconds = child.GetAttrib("DefaultSmithSeconds", 3600);
				DefaultSmithLoot = child.GetAttrib("DefaultSmithLoot", "");
				DefaultUpgradeCost = child.GetAttrib("DefaultUpgradeCost", 3000);
			}
			else if (child.Name == "Region")
			{
				FRegion region = LoadRegionXml(child);
				if (region == null)
				{
					success = false;
				}
			}
		}
		
		return success;
	}
	
	public FRegion LoadRegionXml(XmlElement child)
	{
		FRegion region = new FRegion();
		
		if(region == null)
		{
			return null;
		}
		
		// A region whose own LoadXml fails is still returned but is not added to mRegions, so
		// lookups and PostLoad never see it.
		if (region.LoadXml(child))
		{
			mRegions.Add(region);
		}
		else
		{
			string name = "unknown";
			if (FUtil.Valid(region.Name))
			{
				name = region.Name;
			}
		}
		
		return region;
	}
	
	public FCampaignLevel GetLevelFromFilename(string name)
	{
		if (!FUtil.Valid(name))
		{
			return null;
		}
		
		for (int i = 0; i < mRegions.Count; i++)
		{
			FCampaignLevel level = mRegions[i].GetLevelFromFilename(name);
			if (level != null)
			{
				return level;
			}
		}
		
		return null;
	}
	
	public FCampaignLevel GetLevel(string name)
	{
		if (!FUtil.Valid(name))
		{
			return null;
		}
		
		for (int i = 0; i < mRegions.Count; i++)
		{
			FCampaignLevel level = mRegions[i].GetLevel(name);
			if (level != null)
			{
				return level;
			}
		}
		
		return null;
	}

	
	public FCampaignLevel FindBootLevelWithName(string name)
	{
		if (!FUtil.Valid(name))
		{
			return null;
		}
		
		// For each level in region order, matches first on AlternateKey, then on the FVP win
		// level's filename, then on any win level filename; the first level matching any of these
		// is returned.
		for (int region = 0; region < mRegions.Count; ++region)
		{
			int numLevels = mRegions[region].Levels.Count;
			for (int i = 0; i < numLevels; ++i)
			{
				FCampaignLevel level = mRegions[region].Levels[i];
				if (level.AlternateKey == name)
				{
					return level;
				}
				
				if (level.mFVPWinLevelData != null && level.mFVPWinLevelData.Filename == name)
				{
					return level;
				}
				
				for (int j = 0; j < level.WinLevelData.Count; ++j)
				{
					if (level.WinLevelData[j].Filename == name)
					{
						return level;
					}
				}
			}
		}
		
		return null;
	}
	
	public FCampaignLevel GetLevel(int id)
	{
		for (int i = 0; i < mRegions.Count; i++)
		{
			FCampaignLevel level = mRegions[i].GetLevel(id);
			if (level != null)
			{
				return level;
			}
		}
		
		return null;
	}

	public FCampaignLevel GetStoryLevel(int storyLevel)
	{
		for (int i = 0; i < mRegions.Count; i++)
		{
			FCampaignLevel level = mRegions[i].GetStoryLevel(storyLevel);
			if (level != null)
			{
				return level;
			}
		}
		
		return null;
	}

}
