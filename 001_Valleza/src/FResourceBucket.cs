/*
 * Holds one amount and one optional cap per resource type and enforces the caps whenever an amount
 * changes. Entries live in a list built once from the resource manager's types; integer overloads
 * index that list directly, and name overloads look the type up and use its ID as the index.
 * Amounts are clamped on every write, so adjust, multiply and pay all go through SetAmount. Caps
 * can come from XML attributes, from SetMaximum, or from CalculateMaximums, which rebuilds every
 * cap from player variables and storage buildings. JSON goes through FResourceBucketSerializer,
 * which keeps only the amounts.
 */
using Newtonsoft.Json;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A set of resource amounts and their maximums.
/// </summary>
[JsonConverter(typeof(FResourceBucketSerializer))]
public class FResourceBucket
{
    /// <summary>
    /// The resources tracked by name.
    /// </summary>
    protected List<FResourceEntry> mResources = null;

    /// <summary>
    /// Constructor.
    /// </summary>
    public FResourceBucket()
    {
        // Clearing the list first makes Initialize take its build path instead of its zeroing
        // path.
        this.mResources = null;
        Initialize();
    }

    /// <summary>
    /// Counts the resource manager's types, not this bucket's entries, so callers that loop to this
    /// count rely on the two matching.
    /// </summary>
    public int NumberResources
    {
        get { return FApp.ResourceManager.ResourceTypes.Count; }
    }

    public void Initialize()
    {
        // On a second call the existing entries are kept and only their amounts are zeroed, so
        // maximums set earlier survive a reset.
        if (null != this.mResources)
        {
            // we already have the list. Just zero everything out.
            for (int i=0; i< this.mResources.Count; ++i)
            {
                this.mResources[i].Amount = 0f;
            }
        }
        else 
        {
            this.mResources = new List<FResourceEntry>();
            for (int i=0;i<FApp.ResourceManager.ResourceTypes.Count;++i)
            {
                FResourceType type = FApp.ResourceManager.GetType(i);
                // Types the manager returns as null get no entry.
                if (null == type) {
                    continue;
                }

                FResourceEntry entry = new FResourceEntry();
                entry.Type = type;
                entry.Amount = 0.0f;
                // A negative maximum means no cap: SetAmount, SetMaximum and IsMaxed only clamp or
                // report against caps of zero or more.
                entry.Maximum = -1.0f;
                this.mResources.Add(entry);
            }
        }
    }

    public void Initialize(Dictionary<string,float> resources)
    {
        // Resets all amounts first, so keys missing from the dictionary end up at zero rather than
        // keeping old values.
        Initialize();

        if (null == resources) {
            return;
        }

        foreach (KeyValuePair<string, float> kvp in resources)
        {
            // Names the resource manager does not know are ignored, because the name overload of
            // SetAmount returns false for them.
            this.SetAmount(kvp.Key, kvp.Value);
        }
    }

    public void Initialize(List<KeyValuePair<string,int>> resources)
    {
        // Same reset-then-set order as the dictionary overload; each int amount is widened to
        // float before clamping.
        Initialize();

        if (null == resources) {
            return;
        }

        foreach (KeyValuePair<string, int> kvp in resources)
        {
            this.SetAmount(kvp.Key, kvp.Value);
        }

    }

    /// <summary>
    /// Oonverts this to a dictionary.
    /// </summary>
    public Dictionary<string, float> ToDictionary()
    {
        Dictionary<string, float> dict = new Dictionary<string, float>(this.mResources.Count);

        for (int i = 0; i < this.mResources.Count; ++i)
        {
            FResourceEntry entry = this.mResources[i];
            // Only positive amounts are written, so an empty or all-zero bucket gives an empty
            // dictionary.
            if (0.0f >= entry.Amount)
            {
                continue;
            }

            // Keys are resource type names, not indexes, unlike the JSON form.
            dict.Add(entry.Type.Name, entry.Amount);
        }

        return dict;
    }


    /// <summary>
    /// Parses XML and returns a ResBucket.
    /// </summary>
    public static FResourceBucket ParseXML(System.Xml.XmlElement root) {
        if (null == root) {
            return null;
        }

        FResourceBucket bucket = new FResourceBucket();
        // A bucket is only returned if the in-place parse accepts the element; a null root gives
        // null before any bucket is built.
        if (!FResourceBucket.ParseXML(root, bucket))
        {
            return null;
        }

        return bucket;
    }

    /// <summary>
    /// Parses XML and returns a ResBucket.
    /// </summary>
    public static bool ParseXML(System.Xml.XmlElement root, FResourceBucket r) {
        if (null == root || null == r) {
            return false;
        }

        // Pull all attributes.  If the attribute is one of our resource types, we use the attribute value
        // to set the value in the entry slot associated with that resource type.
        for (int i = 0; i < FApp.ResourceManager.ResourceTypes.Count; ++i) {
            // Each resource type is read from an attribute carrying its own name; a missing
            // attribute reads as 0 and leaves the amount untouched.
            float amount = root.GetAttrib<float>(FApp.ResourceManager.ResourceTypes[i].Name, 0.0f);
            if (amount > 0.0f) {
                r.SetAmount(i, amount);
            }
            // The cap uses the name plus "Max". It is applied after the amount, so SetMaximum can
            // clamp it: an amount attribute of 80 with a Max attribute of 50 leaves 50.
            float max = root.GetAttrib<float>(FApp.ResourceManager.ResourceTypes[i].Name + "Max", -1.0f);
            if (max >= 0.0f) {
                r.SetMaximum(i, max);
            }
        }

        return true;
    }

    public FResourceBucket DeepCopy()
    {
        FResourceBucket bucket = new FResourceBucket();

        for (int i = 0; i < this.mResources.Count; ++i) {
            // Writes straight into the fresh bucket's entries, skipping SetAmount's clamping. The
            // index lines up only because the new bucket builds its list from the same resource
            // types.
            bucket.mResources[i].Amount = this.mResources[i].Amount;
            bucket.mResources[i].Maximum = this.mResources[i].Maximum;
        }

        return bucket;
    }

    public void ClearAmounts() {
        for (int i = 0; i < this.mResources.Count; ++i) {
            this.mResources[i].Amount = 0.0f;
        }
    }

    public int GetNumberNonZeroResources()
    {
        int count = 0;
        for (int i = 0; i < this.mResources.Count; ++i)
        {
            // Only positive amounts count, matching the filter in GetNonZeroResource, so the two
            // can be used together to walk the non-zero entries.
            if (this.mResources[i].Amount > 0.0f)
            {
                ++count;
            }
        }
        return count;
    }

    public bool GetNonZeroResource(int index, out int resourceID, out float resourceAmount)
    {
        int count = 0;
        for (int i = 0; i < this.mResources.Count; ++i)
        {
            if (this.mResources[i].Amount > 0.0f)
            {
                // The index counts only positive entries. With amounts [0, 5, 0, 7], index 1 skips
                // the zeros and returns resource 3 with amount 7.
                if (count == index)
                {
                    resourceID = i;
                    resourceAmount = this.mResources[i].Amount;
                    return true;
                }
                ++count;
            }
        }

        // error.
        resourceID = -1;
        // When nothing matches, the outputs are -1 and 0, so callers can check the return value or
        // the ID.
        resourceAmount = 0.0f;
        return false;
    }


    public bool GetFirstNonZeroResource(out int resourceID, out float resourceAmount)
    {
        for (int i = 0; i < this.mResources.Count; ++i)
        {
            if (this.mResources[i].Amount > 0.0f)
            {
                resourceID = i;
                resourceAmount = this.mResources[i].Amount;
                return true;
            }
        }
        resourceID = -1;
        resourceAmount = 0.0f;
        return false;
    }

    public float GetAmount(int id) {
        // Out-of-range IDs read as zero instead of throwing, which lets loops over another
        // bucket's size stay safe.
        if ((id >= 0) && (id < this.mResources.Count)) {
            return this.mResources[id].Amount;
        }

        return 0.0f;
    }

    public float GetAmount(string name) {
        FResourceType type = FApp.ResourceManager.GetType(name);
        if (null == type) {
            return 0.0f;
        }

        return GetAmount(type.ID);
    }

    /// <summary>
    /// Returns the highest resource ID with the amount resource.
    /// </summary>
    public int GetHighestAmountResourceID()
    {
        // Starting at 0 means only positive amounts can win, and the result is -1 when every
        // amount is zero. On ties the lower index wins, because the comparison is strict.
        int highestID = -1;
        float amount = 0.0f;

        for (int i = 0; i < this.mResources.Count; ++i)
        {
            if (this.mResources[i].Amount > amount)
            {
                highestID = i;
                amount = this.mResources[i].Amount;
            }
        }

        return highestID;
    }

    public static float GetAmount(FResourceBucket bucket, string name)
    {
        // A null bucket or an unknown name both read as zero, so callers need no null check.
        if (bucket == null)
        {
            return 0.0f;
        }

        FResourceType type = FApp.ResourceManager.GetType(name);
        if (type == null)
        {
            return 0.0f;
        }

        return bucket.GetAmount(type.ID);
    }

    public float GetTotalAmount()
    {
        float total = 0.0f;
        for (int i = 0; i < this.mResources.Count; ++i)
        {
            // Adds raw amounts across every resource type, with no per-type weighting.
            total += this.mResources[i].Amount;
        }
        return total;
    }

    public static bool SetAmount(FResourceBucket bucket, string name, float value)
    {
        if (bucket == null)
        {
            return false;
        }

        FResourceType type = FApp.ResourceManager.GetType(name);
        if (null == type)
        {
            return false;
        }

        return bucket.SetAmount(type.ID, value);
    }

    public bool SetAmount(int id, float v) {
        if ((id >= 0) && (id < this.mResources.Count)) {
            // The stored value is clamped to the range from 0 to the cap. With a cap of 100,
            // setting 150 stores 100 and setting -5 stores 0. A negative cap skips the upper
            // clamp.
            this.mResources[id].Amount = v;
            if (this.mResources[id].Amount < 0.0f)
            {
                this.mResources[id].Amount = 0.0f;
            }
            else if ((this.mResources[id].Maximum >= 0.0f) && (this.mResources[id].Amount > this.mResources[id].Maximum))
            {
                this.mResources[id].Amount = this.mResources[id].Maximum;
            }

            return true;
        }

        return false;
    }

    public bool SetAmount(string name, float v) {
        FResourceType type = FApp.ResourceManager.GetType(name);
        if (null == type) {
            return false;
        }

        return this.SetAmount(type.ID, v);
    }

    public bool AdjustAmount(int id, float v) {
        if ((id >= 0) && (id < this.mResources.Count)) {
            // Goes through SetAmount, so a subtraction past zero stops at 0 and an addition stops
            // at the cap.
            return (this.SetAmount(id, this.mResources[id].Amount + v));
        }

        return false;
    }

    public bool MultiplyAmount(int id, float factor) {
        if ((id >= 0) && (id < this.mResources.Count)) {
            // Multiplying by 2 an amount of 60 with a cap of 100 stores 100, because the clamp in
            // SetAmount still applies.
            return (this.SetAmount(id, this.mResources[id].Amount * factor));
        }

        return false;
    }

    public bool AdjustAmount(string name, float v) {
        FResourceType type = FApp.ResourceManager.GetType(name);
        if (null == type) {
            return false;
        }

        return this.AdjustAmount(type.ID, v);
    }

    public bool AdjustAmount(FResourceBucket amount)
    {
        if (amount == null)
        {
            return false;
        }

        for (int i = 0; i < this.mResources.Count; ++i)
        {
            // Reads the other bucket with the integer GetAmount, so any entry index past its size
            // adds 0. The return is true whenever the argument is non-null.
            this.AdjustAmount(i, amount.GetAmount(i));
        }

        return true;
    }

    public bool MultiplyAmount(float factor)
    {
        for (int i = 0; i < this.mResources.Count; ++i)
        {
            this.MultiplyAmount(i, factor);
        }

        return true;
    }

    public bool IsMaxed(int id)
    {
        if ((id >= 0) && (id < this.mResources.Count))
        {
            // Resources without a cap are never reported as maxed.
            if ((this.mResources[id].Maximum >= 0.0f)
                && (this.mResources[id].Amount >= this.mResources[id].Maximum))
            {
                return true;
            }

            return false;
        }

        return false;
    }

    public bool IsMaxed(string name)
    {
        FResourceType type = FApp.ResourceManager.GetType(name);
        if (null == type)
        {
            return false;
        }

        return this.IsMaxed(type.ID);
    }

    public float GetMaximum(int id)
    {
        if ((id >= 0) && (id < this.mResources.Count))
        {
            return this.mResources[id].Maximum;
        }
        // Out of range gives 0, which differs from the -1 that marks an entry with no cap.
        return 0.0f;
    }

    public float GetMaximum(string name)
    {
        FResourceType type = FApp.ResourceManager.GetType(name);
        if (null == type)
        {
            return 0.0f;
        }

        return this.GetMaximum(type.ID);
    }

    public bool SetMaximum(string name, float v)
    {
        FResourceType type = FApp.ResourceManager.GetType(name);
        if (null == type)
        {
            return false;
        }

        return this.SetMaximum(type.ID, v);
    }

    public bool SetMaximum(int id, float v)
    {
        if ((id >= 0) && (id < this.mResources.Count))
        {
            this.mResources[id].Maximum = v;
            // Lowering a cap below the current amount pulls the amount down right away, so the
            // amount never stays above a cap of zero or more.
            if ((this.mResources[id].Maximum >= 0.0f) && (this.mResources[id].Amount > this.mResources[id].Maximum))
            {
                this.mResources[id].Amount = this.mResources[id].Maximum;
            }
            return true;
        }

        return false;
    }

    public bool AdjustMaximum(int id, float v)
    {
        if ((id >= 0) && (id < this.mResources.Count))
        {
            // Adds v to the stored maximum and passes the result through SetMaximum, so the same
            // clamping of the amount applies.
            return (this.SetMaximum(id, this.mResources[id].Maximum + v));
        }

        return false;
    }

    public bool AdjustMaximum(string name, float v)
    {
        FResourceType type = FApp.ResourceManager.GetType(name);
        if (null == type)
        {
            return false;
        }

        return this.AdjustMaximum(type.ID, v);
    }

    public bool CanPayAmount(FResourceBucket b)
    {
        if (null == b) {
            // A null cost is treated as free.
            return true;
        }

        for (int i=0; i<mResources.Count; ++i)
        {
            float required = b.GetAmount(i);
            // Costs below FUtil.Epsilon are skipped, so tiny float values left over from
            // arithmetic never block a payment.
            if (required < FUtil.Epsilon) {
                continue;
            }

            if (this.GetAmount(i) < required) {
                return false;
            }
        }

        return true;
    }

    public bool CanPayAmount(int id, float amount)
    {
        // No range check here: an out-of-range ID reads as 0, so any positive amount fails and
        // zero or less passes.
        if (this.GetAmount(id) < amount) {
            return false;
        }

        return true;
    }

    public bool PayAmount(FResourceBucket b) {
        if (null == b) {
            return true;
        }

        // The whole cost is checked before anything is deducted, so a payment that fails leaves
        // every amount unchanged.
        if (!this.CanPayAmount(b)) {
            return false;
        }

        for (int i=0; i<this.mResources.Count; ++i) {
            // Each deduction goes through AdjustAmount and its clamp, though the check above
            // already keeps results at zero or more.
            this.AdjustAmount(i, -b.GetAmount(i));
        }

        return true;
    }

    public bool PayAmount(int id, float amount) {
        if (!this.CanPayAmount(id, amount))
        {
            return false;
        }

        // Also clamped at zero by SetAmount, which only matters for a negative amount that passed
        // the check.
        this.AdjustAmount(id, -amount);
        return true;
    }

    /// <summary>
    /// Goes through all building/buildable objects and recalculates the resource maximums from their storage.
    /// </summary>
    public void CalculateMaximums<T>(Dictionary<string, T> buildables, FPlayerData playerData) where T : Valleza.Shared.Data.IBuildableContainer
    {
        // Caps are built in a scratch bucket and copied in only at the end, so this bucket's own
        // caps play no part in the result.
        FResourceBucket g = new FResourceBucket();

        // Start from the maximum values of the player's base resources.
        FResourceBucket baseResources = FApp.PlayerVariables.PlayerResources;

        // Copies every base maximum, including -1 for types without a cap, from the player
        // resource template.
        int n = this.NumberResources;
        int i;
        float max;
        for (i=0; i<n; ++i) {
            max = baseResources.GetMaximum(i);
            g.SetMaximum(i, max);
        }

        // Adjust it for inventory space.
        g.AdjustMaximum(
            FApp.ResourceManager.ResourceIDs.Inventory, 
            FApp.PlayerVariables.InventorySlotsPerUpgrade * FApp.PlayerData.InventoryUpgradesPurchased);

        // The brick maximum starts from the brick mine storage at the player's castle level.
        FBuildable buildable = null;
        // If playerData is null or no BrickMine is found, the brick cap stays 0. A false return
        // from GetGlobalStorage keeps whatever value it wrote out.
        int lvlMineStorage = 0;
        if (null != playerData && FApp.BuildManager.GetBuildable("BrickMine", out buildable))
        {
            if (!buildable.GetGlobalStorage(playerData.GetCastleLevel(), out lvlMineStorage))
            {
            }
        }

        // SetMaximum replaces, and does not add to, any base brick maximum copied above.
        g.SetMaximum(FApp.ResourceManager.ResourceIDs.Brick, lvlMineStorage);

        foreach (KeyValuePair<string, T> kvp in buildables)
        {
            // Containers without an aggregate buildable type can't be looked up, so they add no
            // storage.
            if (!FUtil.Valid(kvp.Value.AggregateBuildableType))
            {
                continue;
            }

            T b = kvp.Value;

            if (FApp.BuildManager.GetBuildable(kvp.Value.AggregateBuildableType, out buildable))
            {
                if (buildable.BuildingType == "Vault" || buildable.BuildingType == "Mine")
                {
                    // We count the construction process as being upgraded; otherwise, we'd have to pay our vault
                    // back before actually being able to upgrade it.
                    if (b.IsBuilding || (b.IsUnderConstruction && (kvp.Value.BuildableLevel > 0)))
                    {
                        // A building under construction counts at the level below. A vault at
                        // level 3 that is under construction adds level 2 storage; the check above
                        // skips one at level 0.
                        int lvl = (!b.IsUnderConstruction ? b.BuildableLevel : b.BuildableLevel - 1);
                        if (buildable.GetGlobalStorage(lvl, out lvlMineStorage)) {
                            // Adds to whichever resource the vault or mine stores, so several
                            // buildings of one kind stack their storage.
                            g.AdjustMaximum(buildable.ResourceType, lvlMineStorage);
                        }
                    }
                }
                else if (buildable.BuildingType.Equals("Battleground"))
                {
                    // A Battleground container is either a local level or an opponent level; any
                    // other type adds nothing.
                    FLevelInfo lvlInfo = b as FLevelInfo;
                    Valleza.Shared.Data.HumanOpponent.OpponentLevel matLvlInfo = null;
                    if (lvlInfo == null)
                    {
                        matLvlInfo = b as Valleza.Shared.Data.HumanOpponent.OpponentLevel;
                        if (matLvlInfo == null)
                        {
                            continue;
                        }
                    }
                    
                    List<Valleza.Shared.Data.BattlegroundPlacement> defenses = null;
                    List<FBuildable.LevelDefense> bldgDefenses = null;

                    if (lvlInfo != null)
                    {
                        if (lvlInfo.Defenses != null && lvlInfo.Defenses.Count > 0)
                        {
                            // Only placed Warehouse defenses change caps. When a local level has
                            // no placements, the buildable's own level 0 Warehouse defenses are
                            // used instead.
                            defenses = lvlInfo.Defenses.Where(x => x.DefenseName.Equals("Warehouse")).ToList();
                        }
                        else
                        {
                            bldgDefenses = buildable.GetDefenses(0).Where(x => x.Name.Equals("Warehouse")).ToList();
                        }                        
                    }
                    else if (matLvlInfo != null && matLvlInfo.Defenses != null)
                    {
                        defenses = matLvlInfo.Defenses.Where(x => x.DefenseName.Equals("Warehouse")).ToList();
                    }

                    if (defenses != null)
                    {
                        // We are only interested in the Warehouse defenses within battleground placements...
                        for (int j = 0; j < defenses.Count; j++)
                        {
                            Valleza.Shared.Data.BattlegroundPlacement bgPlacedDef = defenses[j];
                            if (bgPlacedDef == null)
                            {
                                continue;
                            }

                            FDefense fDef = null;
                            if (!FApp.DefenseManager.GetDefense(bgPlacedDef.DefenseName, out fDef))
                            {
                                continue;
                            }

                            int maxTime = 0;
                            bool isUpgrading = false;
                            // If no build time is found for the defense's XP, isUpgrading stays
                            // false and the full XP level is used.
                            if (fDef.GetBuildTime(bgPlacedDef.XP, out maxTime))
                            {
                                TimeSpan diff = FApp.UtcNow - bgPlacedDef.LastUpgradeTime.ToUniversalTime();
                                // A Warehouse is treated as upgrading while less time has passed
                                // since its last upgrade than its build time. With a build time of
                                // 3600 s and an upgrade 1200 s ago, it counts at XP - 1.
                                isUpgrading = diff.TotalSeconds < maxTime;
                            }

                            int defEffectiveLvl = (!isUpgrading ? bgPlacedDef.XP : bgPlacedDef.XP - 1);
                            int storage = 0;
                            string resourceName = string.Empty;
                            // The storage amount and resource name come from the defense at its
                            // effective level. AdjustMaximum by name then ignores any name the
                            // resource manager does not know.
                            fDef.GetStorageAdjustment(defEffectiveLvl, out storage, out resourceName);
                            g.AdjustMaximum(resourceName, storage);
                        }
                    }
                    else if (bldgDefenses != null)
                    {
                        for (int j = 0; j < bldgDefenses.Count; j++)
                        {
                            FDefense fDef = bldgDefenses[j].Defense;
                            if (fDef == null)
                            {
                                continue;
                            }
                            int storage = 0;
                            string resourceName = string.Empty;
                            // Defenses that are only defined on the buildable, not placed, always
                            // give their level 0 storage.
                            fDef.GetStorageAdjustment(0, out storage, out resourceName);                            
                            g.AdjustMaximum(resourceName, storage);
                        }                        
                    }
                }
            }
        }

        for (i=0; i<n; ++i) 
        {
            // Copying through SetMaximum also clamps each current amount down to its new cap.
            SetMaximum(i, g.GetMaximum(i));
        }
    }
}
