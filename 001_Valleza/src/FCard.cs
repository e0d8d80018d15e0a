/*
 * Describes one collectible card: its XML-loaded identity, rarity and visuals, plus an ordered
 * list of FCardLevel thresholds. It turns a player's card XP into a level, progress fraction,
 * upgrade cost and recipe needs. Each level entry holds a cumulative XP threshold, and most
 * queries find the first entry whose XP exceeds the current XP and work within the band between it
 * and the previous entry. Requirement checks combine the card manager's default level at the same
 * index with the card's own level. Apply walks the reached levels and records them on the player
 * so each level's effects are applied once.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class FCard
{
    public enum RarityTypes
    {
        Common = 0,
        Uncommon,
        Rare,
        Unknown,
        Any
    }

    /// <summary>
    /// Default CostToBuy used when the XML gives none.
    /// </summary>
    protected static int cCostToBuy = 20;

    protected FItemType mItemType;
    protected FVisualInfo mVisualInfo;
    protected FVisualInfo mDetailedVisualInfo;
    protected RarityTypes mRarity = RarityTypes.Unknown;
    protected List<FCardLevel> mCardLevels = new List<FCardLevel>();

    public FCard()
    {
    }

    #region Properties
    public string Name
    {
        get;
        set;
    }

    public FItemType ItemType
    {
        get
        {
            return mItemType;
        }
        set
        {
            mItemType = value;
        }
    }

    public string BaseItemTypeName
    {
        get;
        protected set;
    }

    public string Portrait
    {
        get;
        set;
    }

    public string VisibleName
    {
        get;
        set;
    }

    public string Details
    {
        get;
        set;
    }

    public bool StartsUnlocked
    {
        get;
        set;
    }

    public bool Consumable
    {
        get;
        set;
    }

    public RarityTypes Rarity
    {
        get { return mRarity; }
        set { mRarity = value; }
    }

    public int NumLevels
    {
        get { return mCardLevels.Count; }
    }

    public List<FCardLevel> LevelInfo
    {
        get { return mCardLevels; }
    }

    public int CostToBuy
    {
        get;
        set;
    }

    public bool CanBeAmbassador
    {
        get;
        set;
    }

    public string SoundSet
    {
        get;
        set;
    }

    public string Faction
    {
        get;
        set;
    }
    #endregion

    /// <summary>
    /// Fails with nothing else read when Name is missing. Otherwise ItemType falls back to null, a
    /// Portrait without ".png" gets it appended (hero becomes hero.png), an unparseable Rarity
    /// becomes Unknown, and the visible name and details come from localization keys built from
    /// Name.
    /// </summary>
    public virtual bool LoadXml(FCardManager manager, XmlElement root)
    {
        Name = root.GetAttrib("Name", string.Empty);
        if (!FUtil.Valid(Name))
        {
            return false;
        }

        BaseItemTypeName = root.GetAttrib("ItemType", string.Empty);
        if (FUtil.Valid(BaseItemTypeName))
        {
            ItemType = FApp.ItemTypeManager.GetDefaultType(BaseItemTypeName);
        }
        else
        {
            ItemType = null;
        }

        Portrait = root.GetAttrib("Portrait", string.Empty);
        if (FUtil.Valid(Portrait))
        {
            if (!Portrait.Contains(".png"))
            {
                Portrait += ".png";
            }
        }

        VisibleName = FLoc.GetString("Card." + Name + ".VisibleName", true);
        Details = FLoc.GetString("Card." + Name + ".Details", true);

        string rarityString = root.GetAttrib("Rarity", RarityTypes.Unknown.ToString());
        if (!FUtil.EnumTryParse<RarityTypes>(rarityString, ref mRarity))
        {
            Rarity = RarityTypes.Unknown;
        }

        Consumable = root.GetAttrib("Consumable", false);

        CostToBuy = root.GetAttrib("CostToBuy", cCostToBuy);
        CanBeAmbassador = root.GetAttrib("CanBeAmbassador", false);

        SoundSet = root.GetAttrib("SoundSet", (string)null);

        Faction = root.GetAttrib("Faction", "Any");

        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element)
            {
                continue;
            }
            XmlElement child = (XmlElement)node;

            if (node.Name == "Levels")
            {
                LoadCardLevels(manager, child, mCardLevels);
            }
            else if (node.Name == "VisualInfo")
            {
                FVisualInfo info = FVisualInfo.CreateFromXmlNode(child);
                // A VisualInfo child fills the slot matching its Type; a later child of the same
                // type replaces an earlier one, and slots left empty get default FVisualInfo
                // objects below.
                if (info.Type == FVisualInfo.VisualInfoTypes.Display)
                {
                    mVisualInfo = info;
                }

                if (info.Type == FVisualInfo.VisualInfoTypes.DetailedDisplay)
                {
                    mDetailedVisualInfo = info;
                }
            }
        }

        if (mVisualInfo == null)
        {
            mVisualInfo = new FVisualInfo();
        }

        if (mDetailedVisualInfo == null)
        {
            mDetailedVisualInfo = new FVisualInfo();
        }

        StartsUnlocked = root.GetAttrib("StartsUnlocked", false);

        return true;
    }

    public static void LoadCardLevels(FCardManager manager, XmlElement root, List<FCardLevel> cardLevels)
    {
        // Level numbers are 1-based and follow the document order of Level children only; other
        // elements don't advance the count, and FCardLevel uses the number to pick its default
        // entry.
        int level = 1;
        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element)
            {
                continue;
            }
            XmlElement child = (XmlElement)node;

            if (node.Name == "Level")
            {
                FCardLevel upgrade = FCardLevel.CreateFromXmlNode(manager, child, level);
                cardLevels.Add(upgrade);

                level++;
            }
        }
    }

    /// <summary>
    /// With a player and at least one level, counts how many consecutive thresholds the card XP
    /// reaches, stopping at the first one it misses; null entries are skipped. Example: thresholds
    /// 10, 30, 60 and XP 35 give 2. A null player, or a card with no levels, gives 1.
    /// </summary>
    public int GetLevel(FPlayer player)
    {
        int level = 1;

        if (player != null)
        {
            if (mCardLevels.Count > 0)
            {
                level = 0;
            }
            int xp = player.GetCardXP(Name);
            for (int i = 0; i < mCardLevels.Count; i++)
            {
                if (mCardLevels[i] != null)
                {
                    if (xp >= mCardLevels[i].XP)
                    {
                        level++;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        return level;
    }

    public int GetCount(FPlayer player)
    {
        if (player != null)
        {
            return player.GetCardCount(Name);
        }
        return 0;
    }

    /// <summary>
    /// Index i must pass both the manager's default level i and this card's level i; an index
    /// beyond either list counts as passing for that list.
    /// </summary>
    public bool CheckCardLevelRequirements(int i, FPlayer player)
    {
        bool check = true;

        if (i < FApp.CardManager.DefaultCardLevels.Count)
        {
            check = FApp.CardManager.DefaultCardLevels[i].CheckRequirements(player);
        }

        if (check && i < mCardLevels.Count)
        {
            check = mCardLevels[i].CheckRequirements(player);
        }

        return check;
    }

    public void Unlock(FPlayer player, FPlayerData playerData, int count = 1)
    {
        if (player.IsHuman)
        {
            playerData.UnlockCard(Name, count, null);
        }
    }

    public bool CanUpgrade(int level, FPlayer player)
    {
        if (CheckCardLevelRequirements(level, player))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the default level's failure text when it has any, otherwise the card's own level
    /// text, which requires level to be below the card's level count.
    /// </summary>
    public string GetFailedRequirement(int level, FPlayer player)
    {
        string requirementString = string.Empty;

        if (level < FApp.CardManager.DefaultCardLevels.Count)
        {
            requirementString = FApp.CardManager.DefaultCardLevels[level].GetFailedRequirement(player);
        }

        if(!FUtil.Valid(requirementString))
        {
            requirementString = mCardLevels[level].GetFailedRequirement(player);
        }
        return requirementString;
    }

    /// <summary>
    /// Limits an XP gain of count so it stops at the highest threshold whose requirements pass,
    /// from the current band up to the band the gain would reach. Example: thresholds 10, 30, 60,
    /// curXP 5, count 40: GetLevelForXP gives 0 and 2, so indices 0 to 1 are checked; if both pass
    /// the result is 30 - 5 = 25, and if only index 0 passes it is 5. The result is clamped to
    /// 0..count; when both XP values map to the same level, count is returned unchanged.
    /// </summary>
    public int GetMaxUpgradeCount(int count, int curXP, FPlayer player)
    {
        int curLevel = GetLevelForXP(curXP) - 1;
        int finalLevel = GetLevelForXP(curXP + count) - 1;
        if (curLevel == finalLevel)
        {
            return count;
        }

        int finalIndex = mCardLevels.Count - 1;
        if (finalLevel < mCardLevels.Count - 1)
        {
            finalIndex = finalLevel;
        }

        if (curLevel < 0)
        {
            curLevel = 0;
        }

        // Stays 1 when no checked level passes its requirements.
        int maxAllowedIncrease = 1;
        for (int i = curLevel; i <= finalIndex; ++i)
        {
            if (mCardLevels[i] != null
                && CheckCardLevelRequirements(i, player))
            {
                maxAllowedIncrease = mCardLevels[i].XP - curXP;
            }
        }

        if (maxAllowedIncrease > count)
        {
            maxAllowedIncrease = count;
        }

        if (maxAllowedIncrease < 0)
        {
            maxAllowedIncrease = 0;
        }
        return maxAllowedIncrease;
    }

    public float GetProgressToNextLevel(FPlayerData playerData = null)
    {
        if (playerData == null)
        {
            playerData = FApp.PlayerData;
        }

        float progress = 1f;
        int xp = playerData.GetCardXP(Name);
        for (int i = 0; i < mCardLevels.Count; i++)
        {
            if ((mCardLevels[i] != null)
                &&
                (xp < mCardLevels[i].XP)
                )
            {
                // xpMilestone is the width of the band the XP sits in and relativeXP the XP
                // already earned within it; with thresholds 10, 30 and XP 20 the band is 20 wide
                // with 10 earned, giving 0.5.
                int xpNeeded = mCardLevels[i].XP - xp;
                int xpMilestone = mCardLevels[i].XP;
                if (i > 0)
                {
                    xpMilestone = xpMilestone - mCardLevels[i - 1].XP;
                }
                int relativeXP = xpMilestone - xpNeeded;
                // A zero or negative band width leaves progress at 1 instead of dividing by it.
                if (xpMilestone <= 0)
                {
                    break;
                }
                progress = (float)relativeXP / (float)xpMilestone;

                progress = Mathf.Clamp01(progress);

                // buff the card upgrade progress bar to give players a little win or two before they run out - magic number 0.10
                // completion percentage is completion percent + magic number * (100% - completion percent)
                float progressBoost = (1 - progress) * 0.1f;
                progress += progressBoost;

                break;
            }
        }

        return progress;
    }

    public int GetCostToUpgrade(FPlayerData playerData, out int resourceId)
    {
        // Returned, with resourceId -1, when the card XP has reached or passed the last threshold.
        int cost = 50;
        resourceId = -1;

        if (playerData == null)
        {
            playerData = FApp.PlayerData;
        }

        int xp = playerData.GetCardXP(Name);
        for (int i = 0; i < mCardLevels.Count; i++)
        {
            if ((mCardLevels[i] != null)
                &&
                (xp < mCardLevels[i].XP)
                )
            {
                int xpNeeded = mCardLevels[i].XP - xp;
                int xpMilestone = mCardLevels[i].XP;
                if (i > 0)
                {
                    xpMilestone = xpMilestone - mCardLevels[i - 1].XP;
                }
                int relativeXP = xpMilestone - xpNeeded;
                if (xpMilestone <= 0)
                {
                    break;
                }
                // Fraction of the current band still to earn, so the price falls as XP grows: a
                // band cost of 100 with half the band earned gives floor(100 * 0.5) = 50, never
                // below 1.
                float progress = 1f - ((float)relativeXP / (float)xpMilestone);

                FResourceBucket bucket = mCardLevels[i].UpgradeCost;
                float maxCost = 0;
                bucket.GetFirstNonZeroResource(out resourceId, out maxCost);

                cost = Mathf.Max(Mathf.FloorToInt(maxCost * progress), 1);

                break;
            }
        }

        return cost;
    }

    /// <summary>
    /// Maps XP to a level: the index of the first threshold above xp, or one past a threshold xp
    /// equals exactly. With thresholds 10, 30, 60: 25 gives 1, 30 gives 2, 100 gives 3. Consumables
    /// always give 1 and zero XP gives 0.
    /// </summary>
    public int GetLevelForXP(int xp)
    {

        if (Consumable)
        {
            return 1;
        }
        if (xp == 0)
        {
            return 0;
        }

        for (int i = 0; i < mCardLevels.Count; i++)
        {
            if (mCardLevels[i] != null)
            {
                if (xp < mCardLevels[i].XP)
                {
                    return i;
                }
                else if (xp == mCardLevels[i].XP)
                {
                    return i + 1;
                }
            }
        }

        return mCardLevels.Count;
    }

    /// <summary>
    /// Same band fraction as GetProgressToNextLevel but for a given XP, with no clamp or boost; 1
    /// when xp is at or past the last threshold.
    /// </summary>
    public float GetProgressForXP(int xp)
    {
        float progress = 1f;
        for (int i = 0; i < mCardLevels.Count; i++)
        {
            if ((mCardLevels[i] != null)
                &&
                (xp < mCardLevels[i].XP)
                )
            {
                int xpNeeded = mCardLevels[i].XP - xp;
                int xpMilestone = mCardLevels[i].XP;
                if (i > 0)
                {
                    xpMilestone = xpMilestone - mCardLevels[i - 1].XP;
                }
                int relativeXP = xpMilestone - xpNeeded;
                if (xpMilestone <= 0)
                {
                    break;
                }
                progress = (float)relativeXP / (float)xpMilestone;

                break;
            }
        }

        return progress;
    }

    public int GetXPNeededForNextLevel(FPlayerData playerData = null)
    {
        if (playerData == null)
        {
            playerData = FApp.PlayerData;
        }

        int xpNeeded = 0;

        if (Consumable)
        {
            return 1;
        }

        int xp = playerData.GetCardXP(Name);
        for (int i = 0; i < mCardLevels.Count; i++)
        {
            if ((mCardLevels[i] != null)
                &&
                (xp < mCardLevels[i].XP)
                )
            {
                // Stays 0 when the card is at or past its last threshold.
                xpNeeded = mCardLevels[i].XP - xp;
                break;
            }
        }


        return xpNeeded;
    }

    public int GetXPForMaxLevel(FPlayer player, bool checkRequirements = false)
    {
        int xp = 0;

        if (Consumable)
        {
            return 1;
        }

        if (player == null)
        {
            // can't compute xp
            return 1;
        }

        // Takes the XP of the last level index that passes CheckCardLevelRequirements, even if an
        // earlier index fails; without the check it takes the last level's XP, which requires at
        // least one level.
        if (checkRequirements)
        {
            for (int i = 0; i < mCardLevels.Count; i++)
            {
                if (CheckCardLevelRequirements(i, player))
                {
                    xp = mCardLevels[i].XP;
                }
            }
        }
        else
        {
            xp = mCardLevels[mCardLevels.Count - 1].XP;
        }

        return xp;
    }

    public int GetXPForLevel(int level)
    {
        int xp = 0;

        if (Consumable)
        {
            return 1;
        }

        // Any level at or beyond the level count maps to the final threshold; otherwise level n
        // reads entry n - 1, and level 0 or below gives 0.
        if (mCardLevels.Count > 0
            && level >= mCardLevels.Count
            && mCardLevels[mCardLevels.Count - 1] != null)
        {
            return mCardLevels[mCardLevels.Count - 1].XP;
        }

        for (int i = 0; i < mCardLevels.Count; i++)
        {
            if ((mCardLevels[i] != null)
                && (level == (i + 1))
                )
            {
                xp = mCardLevels[i].XP;
                break;
            }
        }

        return xp;
    }

    public void Apply(FPlayer player, bool skipRequirements = false)
    {
        if (player == null)
        {
            return;
        }

        int xp = player.GetCardXP(Name);
        ApplyWithXP(player, xp, skipRequirements);
    }

    public void ApplyWithXP(FPlayer player, int xp, bool skipRequirements = false)
    {
        if (player == null)
        {
            return;
        }

        // Walks reached thresholds in order and stops at the first one XP misses. Each reached
        // level is added to AppliedCardLevels after FCardLevel.Apply, even when that call skipped
        // effects for failed requirements, so it is not applied again on later calls.
        for (int i = 0; i < mCardLevels.Count; i++)
        {
            if (mCardLevels[i] != null)
            {
                if (xp >= mCardLevels[i].XP)
                {
                    if (!player.AppliedCardLevels.Contains(mCardLevels[i]))
                    {
                        mCardLevels[i].Apply(player, skipRequirements);
                        player.AppliedCardLevels.Add(mCardLevels[i]);
                    }
                }
                else
                {
                    break;
                }
            }
        }
    }

    public int GetCostForXP(int xp)
    {
        int level = GetLevelForXP(xp);
        return GetCostForLevel(level);
    }

    public int GetCostForLevel(int level)
    {
        // Clamps to the valid index range: levels 0 and 1 both read entry 0, and level 5 on a
        // three-level card reads entry 2; the card must have at least one level.
        int index = Mathf.Min(mCardLevels.Count - 1, Mathf.Max(0, level - 1));

        return mCardLevels[index].CostToPlay;
    }

    public Dictionary<string, int> GetRecipesForNextLevel(FPlayer player)
    {
        if (player == null)
        {
            return null;
        }

        // GetLevel counts reached entries, so index curLevel is the first entry not yet reached
        // and holds the next level's recipes.
        int curLevel = GetLevel(player);

        if (curLevel >= NumLevels)
        {
            return null;
        }

        return GetRecipesForLevel(curLevel);
    }

    public Dictionary<string, int> GetRecipesForLevel(int level)
    {
        if (level < 0 || level >= mCardLevels.Count)
        {
            return null;
        }

        return mCardLevels[level].Recipes;
    }

    public bool HaveRecipesToUpgrade(FPlayer player, Dictionary<string, int> inventory, Dictionary<string, int> protectedInventory)
    {
        if (player == null || inventory == null)
        {
            return false;
        }

        Dictionary<string, int> recipes = GetRecipesForNextLevel(player);

        if (recipes == null)
        {
            return false;
        }

        // Each recipe is satisfied by the sum of normal and protected stock; a missing key counts
        // as 0, and protectedInventory must not be null.
        foreach (KeyValuePair<string, int> recipePair in recipes)
        {
            int inventoryCount = 0;
            inventory.TryGetValue(recipePair.Key, out inventoryCount);

            int protectedCount = 0;
            protectedInventory.TryGetValue(recipePair.Key, out protectedCount);

            if (recipePair.Value > inventoryCount + protectedCount)
            {
                return false;
            }
        }

        return true;
    }

    public FItemType GetHeroItemType()
    {
        if (ItemType == null)
        {
            return null;
        }

        // Only the first item of the item type is considered, and only when it is badged.
        if (ItemType.Items == null || ItemType.Items[0] == null)
        {
            return null;
        }

        if (ItemType.Items[0].Badged == false)
        {
            return null;
        }

        return ItemType.Items[0];
    }

    public FItemType GetItemTypeForPlayer(List<string> vanityInfo)
    {
        return FApp.VanityManager.CheckVanity(vanityInfo, mItemType);
    }

    public FVisualInfo VisualInfo
    {
        get { return mVisualInfo; }
    }

    public FVisualInfo DetailedVisualInfo
    {
        get { return mDetailedVisualInfo; }
    }

    public bool IsLocked(FPlayer player)
    {
        // Non-human players are never locked; for humans the global player data decides, not the
        // given player.
        return (player.IsHuman && !FApp.PlayerData.IsCardUnlocked(Name));
    }

    public bool IsNew()
    {
        return FApp.PlayerData.IsCardNew(Name);
    }

    public void SetNew(bool v)
    {
        FApp.PlayerData.SetCardNew(Name, v);
    }

    /// <summary>
    /// Falls back from the card's own portrait to the item type's portrait, then to its icon, and
    /// to an empty string when there is no item type.
    /// </summary>
    public string GetPortrait()
    {
        if (FUtil.Valid(Portrait))
        {
            return Portrait;
        }

        if (ItemType == null)
        {
            return string.Empty;
        }

        if (FUtil.Valid(ItemType.Portrait))
        {
            return ItemType.Portrait;
        }

        return ItemType.Icon;
    }
}
