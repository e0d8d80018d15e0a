/*
 * A campaign level definition is loaded in two stages. LoadXml reads the level's attributes and
 * sends each child element through the overridable ProcessChildNode; FinishLoad then calls the
 * subclass's LoadLevel on the file named by GetFilename and replaces negative upgrade values with
 * the campaign manager's defaults. Once loaded, the level picks win and loss loot tables from the
 * map subtype and the player's progress on AlternateKey, applies win effects, and checks unlock
 * requirements. AlternateKey is the prefix for server-tuned variable keys and for generated loot
 * table names, so it has to be set before any children are processed.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public abstract class FCampaignLevelBase
{
    /// <summary>
    /// Used as the WinsToOwn value when the level element has no WinsToOwn attribute.
    /// </summary>
    protected const int cDefaultWinsToOwn           = 1;
    /// <summary>
    /// 60 * 60 gives 3600 seconds, which is one hour.
    /// </summary>
    protected const int cMinSecondsBeforeOccupyable = 60 * 60;
    /// <summary>
    /// IsBattlegroundLevel is true when AggregateBuildableType ends with this text, so
    /// "CastleBattleground" matches and "BattlegroundCastle" does not.
    /// </summary>
    public const string cBattleGroundBuildingType = "Battleground";

    public int ID { get; set; }
    public int EpisodeID { get; set; }

    /// <summary>
    /// Set only by a WinEffects child; while it is null, ApplyWinEffects does nothing.
    /// </summary>
    protected FEffectList mWinEffects;
    protected FTerritoryData mTerritoryData;

    /// <summary>
    /// Every entry must evaluate true for CheckRequirements to pass, so an empty list leaves the
    /// level unlocked.
    /// </summary>
    public List<FLootRequirement> mRequirements = new List<FLootRequirement>();
    /// <summary>
    /// Read from the CanBeOccupied attribute, which defaults to true.
    /// </summary>
    protected bool mCanBeOccupied = true;
    protected string mFilename;
    protected string mAlternateKey;
    /// <summary>
    /// Returns mAlternateKey when it is Valid(), otherwise GetFilename() with the None subtype;
    /// player progress lookups and server-tuned keys depend on this value.
    /// </summary>
    public string AlternateKey
    {
        get
        {
            if (mAlternateKey.Valid())
                return mAlternateKey;

            return GetFilename();
        }
    }

    public string ComicFile { get; set; }
    public string FirstWinLootTableName { get; set; }
    public string WinLootTableName { get; set; }
    public string LossLootTableName { get; set; }
    public string RepelWinLootTableName { get; set; }
    public string RepelLossLootTableName { get; set; }
    /// <summary>
    /// Holds the non-FVP WinLevel entries in document order; the loot table getters index it by the
    /// player's progress.
    /// </summary>
    public List<FWinLevelData> mWinLevelData = new List<FWinLevelData>();
    /// <summary>
    /// Holds the FVP WinLevel entry; if several appear, the last one read replaces the earlier
    /// ones.
    /// </summary>
    public FWinLevelData mFVPWinLevelData;
    public List<FWinLevelData> WinLevelData { get { return mWinLevelData; } }
    public bool StartsUnlocked { get; set; }
    /// <summary>
    /// These medal thresholds and rewards are set by LoadLevelXml, not by LoadXml.
    /// </summary>
    public int GoldScore { get; set; }
    public int SilverScore { get; set; }
    public int BronzeScore { get; set; }
    public int GoldGold { get; set; }
    public int SilverGold { get; set; }
    public int BronzeGold { get; set; }

    // when on, the pregame screen will be shown prior to the battle, otherwise it will be skipped
    public bool ShowPreGame { get; set; }

    // if the player is highDiff, but not a VIP, and ShowPreGame is off, he will be charged one life for this battle
    public bool RequiresLife { get; set; }

    public bool SkipWinLoot { get; set; }

    // this level has a tower that can be attacked
    public bool IsTower { get; set; }

    // this level is eligible to give wins to a Fabled Version Player battle
    public bool ValidForFVPBattle { get; set; }

    // the amount of times a player needs to win a campaign level to own it.
    public int WinsToOwn { get; set; }

    protected string RequiredCivName { get; set; }
    protected List<string> mRequiredHumanCards = new List<string>();
    public List<string> RequiredHumanCards
    {
        get
        {
            return mRequiredHumanCards;
        }
    }

    public string P1Civ { get; set; }
    public float P1ResourceHandicap { get; set; }
    public string P2Civ { get; set; }
    public float P2ResourceHandicap { get; set; }
    public string P3Civ { get; set; }
    public float P3ResourceHandicap { get; set; }
    public string P4Civ { get; set; }
    public float P4ResourceHandicap { get; set; }
    public string P5Civ { get; set; }
    public float P5ResourceHandicap { get; set; }
    public string P6Civ { get; set; }
    public float P6ResourceHandicap { get; set; }
    public string P7Civ { get; set; }
    public float P7ResourceHandicap { get; set; }
    public string P8Civ { get; set; }
    public float P8ResourceHandicap { get; set; }

    protected List<UpgradeData> mPossibleUpgrades = new List<UpgradeData>();
    public FTerritoryData TerritoryData
    {
        get
        {
            return mTerritoryData;
        }
    }
    public List<UpgradeData> PossibleUpgrades
    {
        get
        {
            return mPossibleUpgrades;
        }
    }
    public string AggregateBuildableType { get; set; }

    public bool HasFVPWinLevel { get { return mFVPWinLevelData != null; } }
    public bool IsBattlegroundLevel { get { return AggregateBuildableType.EndsWith(cBattleGroundBuildingType); } }

    public int LevelVersion { get; set; } 

    protected string mCurrentLootTable = string.Empty;
    protected int mCurrentCraftTimeInSeconds = -1;
    protected int mCurrentMaxCraftAmount = -1;
    protected FResourceBucket mSpecialCost = null;
    /// <summary>
    /// The getter looks up the server-tuned key "Campaign.&lt;AlternateKey&gt;.SpecialCost", for
    /// example "Campaign.Fort.SpecialCost", and returns the XML-loaded mSpecialCost only as the
    /// fallback; the setter changes only that fallback.
    /// </summary>
    public FResourceBucket SpecialCost
    {
        get
        {
            return FApp.ServerTunedVariableManager.GetValue<FResourceBucket>("Campaign." + AlternateKey + ".SpecialCost", mSpecialCost);
        }
        set
        {
            this.mSpecialCost = value;
        }
    }

    public bool IsChallengeLevel { get; set; }
    protected KeyValuePair<string, int> mChallengeReward = new KeyValuePair<string, int>();
    public KeyValuePair<string, int> ChallengeReward
    {
        get
        {
            // Works like SpecialCost: the tuned value for
            // "Campaign.<AlternateKey>.ChallengeReward" wins, and the ChallengeReward child
            // element gives the fallback.
            return FApp.ServerTunedVariableManager.GetValue<KeyValuePair<string, int>>("Campaign." + AlternateKey + ".ChallengeReward", mChallengeReward);
        }
    }

    /// <summary>
    /// Returns false when there is no Territory data, and also for story-town hybrids, which
    /// IsStoryTownHybrid reports instead.
    /// </summary>
    public bool IsStoryLevel 
    {
        get 
        {
            if ((null != TerritoryData) && TerritoryData.StoryLevel && !TerritoryData.StoryTownHybrid)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public bool IsStoryTownHybrid
    {
        get
        {
            if ((null != TerritoryData) && TerritoryData.StoryTownHybrid)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Contains only resource types that the resource manager recognises when the XML is read.
    /// </summary>
    public List<string> mFVPResourceBuildingTypes = new List<string>();
    public List<string> FVPResourceBuildingTypes { get { return mFVPResourceBuildingTypes; } }

    /// <summary>
    /// Returns false before any other property is touched when the Filename attribute is missing or
    /// empty, so earlier values are left in place.
    /// </summary>
    public virtual bool LoadXml(XmlElement root)
    {
        // The alternate key must be read before the child loop, because the loot table names built
        // in ProcessChildNode are prefixed with AlternateKey.
        mAlternateKey = root.GetAttrib("AlternateKey", string.Empty);
        mFilename = root.GetAttribute("Filename");

        if (string.IsNullOrEmpty(mFilename))
            return false;

        StartsUnlocked = root.GetAttrib("StartsUnlocked", false);
        ShowPreGame = root.GetAttrib("ShowPreGame", true);
        RequiresLife = root.GetAttrib("RequiresLife", false);
        SkipWinLoot = root.GetAttrib("SkipWinLoot", false);
        WinsToOwn = root.GetAttrib("WinsToOwn", cDefaultWinsToOwn);
        RequiredCivName = root.GetAttrib("RequiredCivName", string.Empty);
        // Slots 2 to 8 default to an empty civ and a 1.0 resource handicap.
        P2Civ = root.GetAttrib("P2Civ", string.Empty);
        P2ResourceHandicap = root.GetAttrib("P2ResourceHandicap",1.0f);
        P3Civ = root.GetAttrib("P3Civ", string.Empty);
        P3ResourceHandicap = root.GetAttrib("P3ResourceHandicap", 1.0f);
        P4Civ = root.GetAttrib("P4Civ", string.Empty);
        P4ResourceHandicap = root.GetAttrib("P4ResourceHandicap", 1.0f);
        P5Civ = root.GetAttrib("P5Civ", string.Empty);
        P5ResourceHandicap = root.GetAttrib("P5ResourceHandicap", 1.0f);
        P6Civ = root.GetAttrib("P6Civ", string.Empty);
        P6ResourceHandicap = root.GetAttrib("P6ResourceHandicap", 1.0f);
        P7Civ = root.GetAttrib("P7Civ", string.Empty);
        P7ResourceHandicap = root.GetAttrib("P7ResourceHandicap", 1.0f);
        P8Civ = root.GetAttrib("P8Civ", string.Empty);
        P8ResourceHandicap = root.GetAttrib("P8ResourceHandicap", 1.0f);
        mCanBeOccupied = root.GetAttrib("CanBeOccupied", true);
        IsTower = root.GetAttrib("IsTower", false);
        ValidForFVPBattle = root.GetAttrib("ValidForFVPBattle", false);
        // XmlElement.GetAttribute returns an empty string when the attribute is absent, so
        // ComicFile is never null after loading.
        ComicFile = root.GetAttribute("Comic");
        AggregateBuildableType = root.GetAttrib("AggregateBuildableType", string.Empty);
        LevelVersion = root.GetAttrib("LevelVersion", 0);
        IsChallengeLevel = root.GetAttrib("ChallengeLevel", false);
 
        // These values are cleared so that only child elements of this root can set them during
        // the loop below.
        FirstWinLootTableName = null;
        WinLootTableName = null;
        LossLootTableName = null;
        RepelWinLootTableName = null;
        RepelLossLootTableName = null;
        // Goes through the setter, so only the fallback is cleared; a server-tuned value still
        // overrides it.
        SpecialCost = null;

        // Children are handled in document order, so when an element repeats, the later one
        // overrides single-valued fields such as Territory or WinEffects.
        foreach (XmlNode child in root.ChildNodes)
        {
            ProcessChildNode(child);
        }

        // Runs after the child loop because IsStoryLevel depends on the Territory child. A
        // non-story level with no UpgradeList entries gets a GoldMine whose -1 values FinishLoad
        // fills from the manager's defaults.
        if ((!IsStoryLevel) && (mPossibleUpgrades.Count <= 0))
        {
            UpgradeData goldMine = new UpgradeData();
            goldMine.UID             = "GoldMine";
            goldMine.DisplayName     = GetUpgradeDisplayName(LevelUpgradeType.GoldMine);
            goldMine.Cost            = -1;
            goldMine.CraftTimeInSeconds       = -1;
            goldMine.LootTable       = string.Empty;
            goldMine.MaxAmount       = -1;
            goldMine.Type            = LevelUpgradeType.GoldMine;
            mPossibleUpgrades.Add(goldMine);
        }

        // For example, WinsToOwn 5 with 3 win levels becomes 3; with no win levels it stays as
        // read.
        if ((mWinLevelData.Count > 0) && (WinsToOwn > mWinLevelData.Count))
        {
            WinsToOwn = mWinLevelData.Count;
        }

        return true;
    }

    /// <summary>
    /// By default this returns the enum name, for example "GoldMine", for the upgrade added
    /// automatically by LoadXml.
    /// </summary>
    protected virtual string GetUpgradeDisplayName( LevelUpgradeType type )
    {
        return type.ToString();
    }

    /// <summary>
    /// Handles one child element by name; text, comments and other non-element nodes are skipped,
    /// as are unknown names.
    /// </summary>
    protected virtual void ProcessChildNode(XmlNode child)
    {
        if (child.NodeType != XmlNodeType.Element)
            return;
        XmlElement element = child as XmlElement;
        if (element.Name == "WinEffects")
        {
            mWinEffects = FEffectList.CreateFromXml(element);
        }
        else if (element.Name == "RequiredHumanCards")
        {
            // Card children are handed to the overridable ProcessCardNode one at a time.
            foreach (XmlNode cardChild in child.ChildNodes)
            {
                ProcessCardNode(cardChild);
            }
        }
        else if (element.Name == "Territory")
        {
            // A fresh FTerritoryData is created for each Territory element, replacing any earlier
            // one.
            mTerritoryData = new FTerritoryData();
            mTerritoryData.LoadXml(element);
        }                
        else if ( element.Name == "FVPResourceBuildingTypes" )
        {
            foreach (XmlNode buildingChild in element.ChildNodes)
            {
                if( buildingChild.NodeType != XmlNodeType.Element )
                    continue;

                XmlElement buildingElement = buildingChild as XmlElement;

                if (buildingElement.Name != "FVPBuilding")
                    continue;

                string buildingType = buildingElement.GetAttrib("Resource", string.Empty);
                // The type is kept only when it is non-empty and the resource manager returns a
                // type for it.
                if (buildingType.Valid() && FApp.ResourceManager.GetType(buildingType) != null)
                {
                    mFVPResourceBuildingTypes.Add(buildingType);
                }
            }
        }
        else if (child.Name == "WinLevel")
        {
            // The as cast passes null when this instance is not an FCampaignLevel; a null result
            // from CreateFromXml is skipped.
            FWinLevelData data = FWinLevelData.CreateFromXml(element, this as FCampaignLevel);
            if (data != null)
            {
                if (data.IsFVP)
                    mFVPWinLevelData = data;
                else
                    mWinLevelData.Add(data);
            }
        }
        else if (child.Name == "Require")
        {
            FLootRequirement data = FLootRequirement.CreateFromXml(element);
            if (data != null)
            {
                mRequirements.Add(data);
            }
        }
        else if (child.Name == "FirstWinLootTable")
        {
            // The generated name is AlternateKey plus a suffix, for example "FortFirstWinLoot",
            // and the returned table name is stored.
            FirstWinLootTableName = FLootTableManager.LoadWinLootTable(child, AlternateKey + "FirstWinLoot");
        }
        else if (child.Name == "WinLootTable")
        {
            WinLootTableName = FLootTableManager.LoadWinLootTable(child, AlternateKey + "WinLoot");
        }
        else if (child.Name == "LossLootTable")
        {
            LossLootTableName = FLootTableManager.LoadWinLootTable(child, AlternateKey + "LossLoot");
        }
        else if ( child.Name == "RepelWinLootTable" )
        {
            RepelWinLootTableName = FLootTableManager.LoadWinLootTable(child, AlternateKey + "RepelWinLoot");
        }
        else if ( child.Name == "RepelLossLootTable" )
        {
            RepelLossLootTableName = FLootTableManager.LoadWinLootTable( child, AlternateKey + "RepelLossLoot" );
        }
        else if (child.Name == "UpgradeList")
        {
            // Only Smith and GoldMine elements add an upgrade; other element names are ignored.
            foreach (XmlNode upgrade in child.ChildNodes)
            {
                if( upgrade.NodeType != XmlNodeType.Element )
                    continue;

                XmlElement upgradeElement = upgrade as XmlElement;
                UpgradeData data  = new UpgradeData();
                if (upgradeElement.Name == "Smith")
                {
                    // The DisplayName attribute is a localization key, defaulting to
                    // "TerritoryUpgrade.Smith". Cost defaults to 3000 and CraftTimeInSeconds to
                    // -1, which FinishLoad replaces; MaxAmount stays -1 because FinishLoad fills
                    // no MaxAmount for Smith.
                    data.DisplayName     = FLoc.GetStringOrNull(upgradeElement.GetAttrib("DisplayName", "TerritoryUpgrade.Smith"));
                    data.UID             = upgradeElement.GetAttrib("UID", string.Empty);
                    data.Cost            = upgradeElement.GetAttrib("Cost", 3000);
                    data.CraftTimeInSeconds       = upgradeElement.GetAttrib("CraftTimeInSeconds", -1);
                    data.LootTable       = upgradeElement.GetAttrib("LootTable", string.Empty);
                    data.MaxAmount       = -1;
                    data.Type            = LevelUpgradeType.Smith;
                    mPossibleUpgrades.Add(data);
                }
                else if (upgradeElement.Name == "GoldMine")
                {
                    // Each -1 here is replaced with the matching manager default in FinishLoad.
                    data.DisplayName     = FLoc.GetStringOrNull(upgradeElement.GetAttrib("DisplayName", "TerritoryUpgrade.GoldMine"));
                    data.UID             = upgradeElement.GetAttrib("UID", string.Empty);
                    data.Cost            = upgradeElement.GetAttrib("Cost", -1); // take the global value
                    data.CraftTimeInSeconds       = upgradeElement.GetAttrib("CraftTimeInSeconds", -1); // Take global value
                    data.LootTable       = string.Empty;
                    data.MaxAmount       = upgradeElement.GetAttrib("MaxAmount", -1); // Take global value
                    data.Type            = LevelUpgradeType.GoldMine;
                    mPossibleUpgrades.Add(data);
                }
            }
        }
        else if (child.Name == "SpecialCost")
        {
            XmlElement e = child as XmlElement;
            // The parsed bucket becomes the fallback behind the server-tuned SpecialCost.
            this.SpecialCost = FResourceBucket.ParseXML(e);
        }
        else if (child.Name == "ChallengeReward")
        {
            XmlElement e = child as XmlElement;
            // The reward defaults to an empty type and an amount of 0 when those attributes are
            // missing.
            if (null != e)
            {
                string what = e.GetAttrib("Type", string.Empty);
                int amount = e.GetAttrib("Amount", 0);
                mChallengeReward = new KeyValuePair<string, int>(what, amount);
            }
        }
    }

    /// <summary>
    /// Adds the Name of each Card element when it is Valid(); duplicate names are kept.
    /// </summary>
    protected virtual void ProcessCardNode(XmlNode cardChild)
    {
        if (cardChild.NodeType != XmlNodeType.Element)
            return;
        XmlElement cardElement = cardChild as XmlElement;
        if (cardElement.Name == "Card")
        {
            string cardTemplateName = cardElement.GetAttrib("Name");
            if (cardTemplateName.Valid())
            {
                mRequiredHumanCards.Add(cardTemplateName);
            }
        }
    }

    /// <summary>
    /// Must be called after LoadXml. If LoadLevel fails it returns false before the defaults are
    /// applied, so negative upgrade values remain. For example, a GoldMine with Cost -1 gets
    /// m.DefaultUpgradeCost, and a Smith with an empty LootTable gets m.DefaultSmithLoot.
    /// </summary>
    public bool FinishLoad(FCampaignManager m)
    {
        if (!LoadLevel(GetFilename()))
            return false;

        foreach( UpgradeData data in PossibleUpgrades )
        {
            switch (data.Type)
            {
                case LevelUpgradeType.GoldMine:
                    if (data.CraftTimeInSeconds < 0)
                    {
                        data.CraftTimeInSeconds = m.DefaultUpgradeSecondsPerGold;
                    }
                    if (data.Cost < 0)
                    {
                        data.Cost = m.DefaultUpgradeCost;
                    }
                    if (data.MaxAmount < 0)
                    {
                        data.MaxAmount = m.DefaultUpgradeMaxGold;
                    }
                    break;
                case LevelUpgradeType.Smith:
                    if (data.CraftTimeInSeconds < 0)
                    {
                        data.CraftTimeInSeconds = m.DefaultSmithSeconds;
                    }
                    if (data.Cost < 0)
                    {
                        data.Cost = m.DefaultUpgradeCost;
                    }
                    if (string.IsNullOrEmpty(data.LootTable))
                    {
                        data.LootTable = m.DefaultSmithLoot;
                    }
                    break;
            }
        }

        return true;
    }

    /// <summary>
    /// AlternateKey calls this with no argument, which means the None subtype.
    /// </summary>
    public abstract string GetFilename(FWorld.MapSubtype mapType = FWorld.MapSubtype.None);

    /// <summary>
    /// FinishLoad calls this with GetFilename() and stops loading when it returns false.
    /// </summary>
    protected abstract bool LoadLevel(string filename = "");

    /// <summary>
    /// A helper for LoadLevel implementations. The medal values are reset first, so without a
    /// Medals element the thresholds are 10000, 3000 and 1 and each gold reward is 1500. Several
    /// Medals elements leave the last one's values, and the method always returns true.
    /// </summary>
    protected bool LoadLevelXml(XmlElement root)
    {
        GoldScore = 10000;
        SilverScore = 3000;
        BronzeScore = 1;
        GoldGold = 1500;
        SilverGold = 1500;
        BronzeGold = 1500;

        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element)
                continue;

            XmlElement element = node as XmlElement;

            if (element.Name == "Medals")
            {
                GoldScore = element.GetAttrib("Gold", 10000);
                SilverScore = element.GetAttrib("Silver", 3000);
                BronzeScore = element.GetAttrib("Bronze", 1);
                GoldGold = element.GetAttrib("GoldGold", 1500);
                SilverGold = element.GetAttrib("SilverGold", 1500);
                BronzeGold = element.GetAttrib("BronzeGold", 1500);
            }
        }

        return true;
    }

    /// <summary>
    /// Returns false with a cost of 0 when index is at or past the number of upgrades; costs
    /// include the manager defaults only after FinishLoad has run.
    /// </summary>
    public bool GetUpgradeCost(int index, out int cost)
    {
        bool valid = false;

        if (index < PossibleUpgrades.Count)
        {
            cost = PossibleUpgrades[index].Cost;
            valid = true;
        }
        else
            cost = 0;

        return valid;
    }

    /// <summary>
    /// Unlocking depends only on the loaded requirements, not on the player's recorded unlock
    /// state.
    /// </summary>
    public bool IsLevelUnlocked(FPlayer player)
    {
        return CheckRequirements(player);
    }

    /// <summary>
    /// FVP returns the FVP entry's table or an empty string. For None and any other subtype, the
    /// level must be unlocked for the player. Progress is BuildableLevel on battleground levels and
    /// the win count otherwise, and it is clamped into the win-level list: with 3 entries, progress
    /// 5 uses index 2 and progress -1 uses index 0. When that entry has no valid table name,
    /// progress 0 uses FirstWinLootTableName and other values use WinLootTableName. Repel needs
    /// both the unlock and a valid repel table.
    /// </summary>
    public string GetWinLootTableName(FPlayerData playerData, FWorld.MapSubtype mapType)
    {
        switch (mapType)
        {
            // if we have an FVP variant, count the win for FVP as well.
            case FWorld.MapSubtype.FVP:
            {
                if (mFVPWinLevelData != null)
                {
                    return mFVPWinLevelData.WinLootTableName;
                }
                break;
            }
            case FWorld.MapSubtype.None:
            default:
            {
                if (playerData.IsLevelUnlocked(AlternateKey))
                {
                    int lvlWins = 0;

                    // Change buildings to remain level 1 until player owns the level and is actively in the process of upgrading it.
                    if (IsBattlegroundLevel)
                    {
                        lvlWins = playerData.GetLevelInfo(AlternateKey, false).BuildableLevel;
                    }
                    else
                    {
                        lvlWins = playerData.GetLevelWins(AlternateKey);
                    }

                    if (mWinLevelData != null && mWinLevelData.Count > 0)
                    {
                        int index = Mathf.Max(Mathf.Min(lvlWins, mWinLevelData.Count - 1), 0);
                        if (mWinLevelData[index].WinLootTableName.Valid())
                        {
                            return mWinLevelData[index].WinLootTableName;
                        }
                    }
                    if (lvlWins == 0 && FirstWinLootTableName.Valid())
                    {
                        return FirstWinLootTableName;
                    }
                    else if (WinLootTableName.Valid())
                    {
                        return WinLootTableName;
                    }
                }
                break;
            }
            case FWorld.MapSubtype.Repel:
            {
                if ( ( playerData.IsLevelUnlocked( AlternateKey ) ) && ( RepelWinLootTableName.Valid() ) )
                {
                    return RepelWinLootTableName;
                }
                break;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Uses the same subtype cases and progress index as GetWinLootTableName, except that Repel
    /// returns the repel loss table without checking the unlock, and level-wide losses have no
    /// first-win variant.
    /// </summary>
    public string GetLossLootTableName(FPlayerData playerData, FWorld.MapSubtype mapType)
    {
        switch (mapType)
        {
            // if we have an FVP variant, count the win for FVP as well.
            case FWorld.MapSubtype.FVP:
            {
                if (mFVPWinLevelData != null)
                {
                    return mFVPWinLevelData.LossLootTableName;
                }
                break;
            }
            case FWorld.MapSubtype.None:
            default:
            {
                if (playerData.IsLevelUnlocked(AlternateKey))
                {
                    int lvlWins = 0;

                    // Change buildings to remain level 1 until player owns the level and is actively in the process of upgrading it.
                    if (IsBattlegroundLevel)
                    {
                        lvlWins = playerData.GetLevelInfo(AlternateKey, false).BuildableLevel;
                    }
                    else
                    {
                        lvlWins = playerData.GetLevelWins(AlternateKey);
                    }

                    if (mWinLevelData != null && mWinLevelData.Count > 0)
                    {
                        int index = Mathf.Max(Mathf.Min(lvlWins, mWinLevelData.Count - 1), 0);
                        if (mWinLevelData[index].WinLootTableName.Valid())
                        {
                            return mWinLevelData[index].LossLootTableName;
                        }
                    }
                    // Reached when no win-level entry supplied a table.
                    if (LossLootTableName.Valid()) // any other case, show the real loss loot table.
                    {
                        return LossLootTableName;
                    }
                }
                break;
            }
            case FWorld.MapSubtype.Repel:
            {
                if ( RepelLossLootTableName.Valid() )
                {
                    return RepelLossLootTableName;
                }
                break;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Does nothing when the level has no WinEffects element.
    /// </summary>
    public void ApplyWinEffects(FPlayerData playerData)
    {
        if (mWinEffects != null)
            mWinEffects.Apply(playerData);
    }

    /// <summary>
    /// A new FLootContext is built for each requirement; evaluation stops at the first false, and
    /// an empty list returns true.
    /// </summary>
    public bool CheckRequirements(FPlayer player)
    {
        for (int i = 0; i < mRequirements.Count; ++i)
        {
            bool result = mRequirements[i].Evaluate(new FLootContext(player));
            if (!result)
            {
                return false;
            }
        }

        return true;
    }
}
