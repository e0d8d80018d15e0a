/*
 * Holds tuning values for the human player, loaded from an XML asset: CreateFromXmlFile builds an
 * empty instance and fills it through LoadXml, which routes each top-level element to the matching
 * fields. PlayerLevels entries accumulate in file order into a list that GetPlayerLevel and
 * GetWinLootTable index directly, so entry 0 acts as the starting floor. Clone copies every
 * instance value, sharing the level list and slot-age dictionary with the original.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

//-----------------------------------------------
// This wrapper holds variables related to human players
//-----------------------------------------------
public class FPlayerVariables
{

	/// <summary>
	/// Filled only by LoadXml, in document order; entry L holds the XP at which level L ends, so an
	/// xp from entry[L-1].XP up to but not including entry[L].XP maps to level L.
	/// </summary>
	protected List<FPlayerLevelInfo> mPlayerLevelInfo = new List<FPlayerLevelInfo>();

	public List<FPlayerLevelInfo> PlayerLevelInfo {
		get { return mPlayerLevelInfo; }
	}

	/// <summary>
	/// Counts loaded entries, but GetPlayerLevel never returns more than MaxLevel - 1.
	/// </summary>
	public int MaxLevel {
		get { return mPlayerLevelInfo.Count; }
	}

	public FResourceBucket PlayerResources { get; protected set; }
	public int SecondsPerGem { get; protected set; }
	public float DefaultTowerRate { get; protected set; }
	public static int cStartingGold;
	public int ManaCostToPlay { get; set; }
	public static int cStartingGems = 10;
	public static int cStartingMana = 100;
	public float ManaPerGem {get; protected set;}
	public Dictionary<int,int> SlotAges { get; protected set; }
	public string AllowSellRecipesLevel {get;set;}
	public int NewOpponentCost {get;set;}
	public int FVPBoatRechargeTime {get;set;}
	public int MaxDefenderRewardsPerDay {get;set;}
	public int GemsPerDefense {get;set;}
	public int GuildCreateCost {get;set;}
	public int InventorySlotsPerUpgrade { get;set; }
	public FResourceBucket InventoryCosts { get; protected set; }
	public int GuildDonationLockoutSeconds { get;set; }
	public int GuildDockLoadLockoutSeconds { get;set; }
	public int StoreAdDisplayFreqTime { get;set; }
	public int GamesUntilRally { get;set; }

	/// <summary>
	/// The result of LoadXml is discarded, so a missing asset yields an instance with type defaults
	/// and an empty level list.
	/// </summary>
	public static FPlayerVariables CreateFromXmlFile(string filename)
	{
		FPlayerVariables variables = new FPlayerVariables();
		variables.LoadXml(filename);
		return variables;
	}

	protected bool LoadXml(string filename)
	{
		XmlElement root = FUtil.LoadXmlAsset(filename);
		if (root == null)
			return false;
		
		if(LoadXml(root) == false)
			return false;

		return true;
	}

	/// <summary>
	/// Seafarer players get a fixed 600-second recharge that overrides the XML value; without
	/// player data the loaded FVPBoatRechargeTime, default 3600, applies.
	/// </summary>
	public int GetBoatRechargeTime()
	{
		if (FApp.PlayerData != null && FApp.PlayerData.IsSeafarer)
			return 600; // Every 10 minutes
		return FVPBoatRechargeTime;
	}

	#region Cloning

	/// <summary>
	/// Copies field by field; the static starting values are not instance state. The level list and
	/// slot-age dictionary are assigned, not copied, so changes through either instance show in
	/// both.
	/// </summary>
	public FPlayerVariables Clone()
	{
		FPlayerVariables ret = new FPlayerVariables();

		ret.mPlayerLevelInfo = mPlayerLevelInfo;
		ret.PlayerResources = PlayerResources;
		ret.SecondsPerGem = SecondsPerGem;
		ret.DefaultTowerRate = DefaultTowerRate;
		ret.ManaCostToPlay = ManaCostToPlay;
		ret.ManaPerGem = ManaPerGem;
		ret.SlotAges = SlotAges;
		ret.AllowSellRecipesLevel = AllowSellRecipesLevel;
		ret.NewOpponentCost = NewOpponentCost;
		ret.FVPBoatRechargeTime = FVPBoatRechargeTime;
		ret.MaxDefenderRewardsPerDay = MaxDefenderRewardsPerDay;
		ret.GemsPerDefense = GemsPerDefense;
		ret.GuildCreateCost = GuildCreateCost;
		ret.InventorySlotsPerUpgrade = InventorySlotsPerUpgrade;
		ret.InventoryCosts = InventoryCosts;
		ret.GuildDonationLockoutSeconds = GuildDonationLockoutSeconds;
		ret.GuildDockLoadLockoutSeconds = GuildDockLoadLockoutSeconds;
		ret.StoreAdDisplayFreqTime = StoreAdDisplayFreqTime;
		ret.GamesUntilRally = GamesUntilRally;

		return ret;
	}

	#endregion Cloning

	//---------------------------------------------------------------------------------
	// Read and return a players level given their xp
	//---------------------------------------------------------------------------------
	public int GetPlayerLevel(int xp)
	{
		// Scans from entry 1 and returns the first level whose threshold exceeds xp. With
		// thresholds 0, 100, 250: xp 150 fails at level 1 (150 < 100 is false) and returns 2 at
		// level 2; xp 300 falls through to MaxLevel - 1 = 2. An empty list returns -1.
		int maxLevel = MaxLevel;
		for(int level = 1; level < maxLevel; ++level)
		{
			if(xp < mPlayerLevelInfo[level].XP)
			{
				return level;
			}
		}
		
		return (maxLevel - 1);
	}

	public int GetPlayerLevel(int xp, out float percentToNextLevel)
	{
		percentToNextLevel = 0.0f;
		int maxLevel = MaxLevel;
		for(int level = 1; level < maxLevel; ++level)
		{
			if(xp < mPlayerLevelInfo[level].XP)
			{
				// Fraction of the span between the previous and current thresholds: xp 150 between
				// 100 and 250 gives 50 / 150, about 0.33; Clamp01 keeps it within 0 to 1.
				percentToNextLevel = (float)(xp - mPlayerLevelInfo[level-1].XP) / (float)(mPlayerLevelInfo[level].XP - mPlayerLevelInfo[level-1].XP);
				percentToNextLevel = Mathf.Clamp01(percentToNextLevel);

				return level;
			}
		}

		// Past the last threshold the progress reads full.
		percentToNextLevel = 1.0f;
		return (maxLevel - 1);
	}

	public string GetWinLootTable(int level)
	{
		// Indexes the list directly by level; a level at or past Count yields an empty table name.
		if(mPlayerLevelInfo.Count > level)
		{
			return mPlayerLevelInfo[level].WinLoot;
		}

		return string.Empty;
	}

	//---------------------------------------------------------------------------------
	// Read the global platyer variables XML file
	//---------------------------------------------------------------------------------
	protected bool LoadXml(XmlElement root)
	{
		// Handles each top-level element by name; unknown names are ignored, and a repeated
		// section overwrites earlier values, except PlayerLevels, which appends.
		foreach (XmlNode node in root.ChildNodes) {
			if (node.NodeType != XmlNodeType.Element)
				continue;
			
			XmlElement e = node as XmlElement;
			
			if (node.Name == "PlayerLevels") {
				foreach (XmlNode subNode in node.ChildNodes) {
					if (node.NodeType != XmlNodeType.Element)
						continue;
					
					XmlElement subE = subNode as XmlElement;
					if (subE == null)
						continue;

					if (subE.Name == "PlayerLevel")
					{
						// CreateFromXml never returns null, so every PlayerLevel element adds an
						// entry, with XP 0 when the attribute is missing.
						FPlayerLevelInfo level = FPlayerLevelInfo.CreateFromXml(subE);
						if(level != null)
							mPlayerLevelInfo.Add(level);
					}
				}
			}
			else if (node.Name == "PlayerResources") {
				PlayerResources = FResourceBucket.ParseXML(e);
			} else if (node.Name == "Generic") {
				// These defaults apply only when a Generic element exists; without it the
				// properties keep zero.
				SecondsPerGem = e.GetAttrib("SecondsPerGem", 100);
				DefaultTowerRate = e.GetAttrib("DefaultTowerRate", 4.0f);
				ManaPerGem = e.GetAttrib("ManaPerGem", 20.0f);
				NewOpponentCost = e.GetAttrib("NewOpponentCost", 15);
				FVPBoatRechargeTime = e.GetAttrib("FVPBoatRechargeTime", 3600);
				MaxDefenderRewardsPerDay = e.GetAttrib("MaxDefenderRewardsPerDay", 4);
				GemsPerDefense = e.GetAttrib("GemsPerDefense", 3);
				GuildCreateCost = e.GetAttrib("GuildCreateCost", 2000);
				// The XML attribute names end in Time while the properties end in Seconds.
				GuildDonationLockoutSeconds = e.GetAttrib("GuildDonationLockoutTime", 3600);
				GuildDockLoadLockoutSeconds = e.GetAttrib ("GuildDockLoadLockoutTime", 3600);
				StoreAdDisplayFreqTime = e.GetAttrib ("StoreAdDisplayFreqTime", 30);
				GamesUntilRally = e.GetAttrib ("GamesUntilRally", 4);
			} else if (node.Name == "SlotAges") {
				LoadSlotAges(e);
			} else if (node.Name == "AllowSellRecipesLevel")
			{
				AllowSellRecipesLevel = e.GetAttrib("LevelName", string.Empty);
			}
			else if (node.Name == "InventoryCost")
			{
				InventorySlotsPerUpgrade = e.GetAttrib ("InventorySlotsPerUpgrade", 5);
				// Every Cost child replaces InventoryCosts, so the last one in the section wins.
				foreach (XmlNode subNode in node.ChildNodes) {
					if (subNode.NodeType != XmlNodeType.Element)
						continue;
					
					XmlElement subE = subNode as XmlElement;
					if (subE == null)
						continue;
					
					ParseCostNodes(subE);
				}
			}
		}
		return true;
	}

	protected void ParseCostNodes(XmlElement root)
	{
		if (root == null)
			return;
		
		if (root.Name.Equals("Cost")) {
			InventoryCosts = FResourceBucket.ParseXML(root);
		}
	}

	protected void LoadSlotAges(XmlElement root)
	{
		// Reuses or creates the dictionary and empties it, so a second call replaces all earlier
		// slot ages.
		if (SlotAges == null)
			SlotAges = new Dictionary<int, int>();
		else
			SlotAges.Clear();
		
		foreach (XmlNode node in root.ChildNodes) {
			if (node.NodeType != XmlNodeType.Element)
				continue;
			
			XmlElement e = node as XmlElement;
			
			if (node.Name == "SlotAge") {
				int slot = e.GetAttrib("Slot", -1);
				int age = e.GetAttrib("Age", 0);
				
				// Slots must be positive; a missing Slot attribute reads -1 and is dropped. A
				// duplicate slot keeps the last age read.
				if (slot <= 0)
					continue;
				
				SlotAges[slot] = age;
			}
		}
	}

}
