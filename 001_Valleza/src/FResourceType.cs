/*
 * Builds resource type definitions from XML elements and uses their optional stealing rules to
 * work out how much of a resource changes hands after a castle fight. FResourceType.LoadXml reads
 * the resource's attributes and child elements. For a Stealing child it calls
 * FResourceTypeStealing.LoadXml, which either stops at a Use attribute or parses each Castle child
 * into a StealingData stored under its Level string. When Use is set, the manager's named
 * definition replaces the parsed one. GetStealAmount and GetRepelAmount later look those values up
 * by castleLevel.ToString(). FResourceIDCollection is a separate holder of integer IDs that start
 * at -1.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// Holds the stealing fractions for one castle level. Any value whose element is absent keeps the
/// property default of 0, so a missing rule steals nothing.
/// </summary>
public class StealingData
{
    #region Attributes
    public float AttackerVictory { get; set; }
    public float AttackerVictoryMinOfCapacity { get; set; }
    public float AttackerDefeat { get; set; }
    public float AttackerDefeatMinOfCapacity { get; set; }
    public float DefenderDefeat { get; set; }
    public float RepellerVictory { get; set; }
    #endregion
    #region Methods
    public StealingData()
    {
    }
    /// <summary>
    /// Reads only Victory and Defeat children and ignores other element names. A repeated child
    /// overwrites the value set by an earlier one.
    /// </summary>
    public void LoadAttacker(XmlElement root)
    {
        foreach (XmlNode childNode in root.ChildNodes)
        {
            if (childNode.NodeType != XmlNodeType.Element)
            {
                continue;
            }

            XmlElement element = childNode as XmlElement;
            float amount = element.GetAttrib("Base", 0f);
            float min_of_capacity = element.GetAttrib("MinOfCapacity", 0f);
            // A child whose Base reads as NaN is skipped entirely, so the values from an earlier
            // child or the default of 0 remain.
            if (float.IsNaN(amount))
            {
                continue;
            }

            switch (element.Name)
            {
                case "Victory":
                    {
                        AttackerVictory = amount;
                        // A NaN MinOfCapacity is stored as 0, which removes the capacity term from
                        // GetStealAmount without dropping the Base value.
                        if (!float.IsNaN(min_of_capacity))
                        {
                            AttackerVictoryMinOfCapacity = min_of_capacity;
                        }
                        else
                        {
                            AttackerVictoryMinOfCapacity = 0f;
                        }
                    }
                    break;

                case "Defeat":
                    {
                        AttackerDefeat = amount;
                        if (!float.IsNaN(min_of_capacity))
                        {
                            AttackerDefeatMinOfCapacity = min_of_capacity;
                        }
                        else
                        {
                            AttackerDefeatMinOfCapacity = 0f;
                        }
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Reads only the Base of a Defeat child; a Victory child here is ignored.
    /// </summary>
    public void LoadDefender(XmlElement root)
    {
        foreach (XmlNode childNode in root.ChildNodes)
        {
            if (childNode.NodeType != XmlNodeType.Element)
            {
                continue;
            }

            XmlElement element = childNode as XmlElement;
            float amount = element.GetAttrib("Base", 0f);
            if (float.IsNaN(amount))
            {
                continue;
            }

            switch (element.Name)
            {
                // The value under the Defender's Defeat element is stored as DefenderDefeat and
                // is what GetStealAmount uses when the defender loses.
                case "Defeat":
                    {
                        DefenderDefeat = amount;
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Reads only the Base of a Victory child, which GetRepelAmount multiplies by the quantity.
    /// </summary>
    public void LoadRepeller(XmlElement root)
    {
        foreach (XmlNode childNode in root.ChildNodes)
        {
            if (childNode.NodeType != XmlNodeType.Element)
            {
                continue;
            }

            XmlElement element = childNode as XmlElement;
            float amount = element.GetAttrib("Base", 0f);
            if (float.IsNaN(amount))
            {
                continue;
            }

            switch (element.Name)
            {
                case "Victory":
                    {
                        RepellerVictory = amount;
                    }
                    break;
            }
        }
    }
    #endregion
}
/// <summary>
/// Stores a stealing rule set either as per-level StealingData or, when Use is set, as just a name
/// for FResourceType to resolve through the manager.
/// </summary>
public class FResourceTypeStealing
{
    #region Attributes
    public string Name { get; set; }
    public string Use { get; set; }
    /// <summary>
    /// Keys are the Level attribute text exactly as written. Lookups use castleLevel.ToString(), so
    /// a key of "3" matches level 3 but "03" never does.
    /// </summary>
    public Dictionary<string, StealingData> mCastleLevelValues = new Dictionary<string, StealingData>();
    #endregion
    #region Methods
    public static FResourceTypeStealing LoadXml(XmlElement root)
    {
        FResourceTypeStealing stealing = new FResourceTypeStealing();
        stealing.Name = root.GetAttrib("Name", (string)null);
        stealing.Use = root.GetAttrib("Use", (string)null);
        // When Use is set, the children are not parsed, so the dictionary stays empty. Every
        // getter on this object would then return 0 unless the caller swaps it for the referenced
        // definition.
        if (FUtil.Valid(stealing.Use))
        {
            return stealing;
        }

        foreach (XmlNode childNode in root.ChildNodes)
        {
            if (childNode.NodeType != XmlNodeType.Element)
            {
                continue;
            }

            if (childNode.Name.Equals("Castle"))
            {
                stealing.ParseCastleLevel(childNode as XmlElement);
            }
        }
        return stealing;
    }
    /// <summary>
    /// Builds one StealingData from the Attacker, Defender and Repeller children of a Castle
    /// element. A Castle without a valid Level is dropped without error.
    /// </summary>
    protected void ParseCastleLevel(XmlElement root)
    {
        string level_name = root.GetAttrib("Level", (string)null);
        if (!FUtil.Valid(level_name))
        {
            return;
        }
        StealingData data = new StealingData();
        foreach (XmlNode childNode in root.ChildNodes)
        {
            if (childNode.NodeType != XmlNodeType.Element)
            {
                continue;
            }

            switch (childNode.Name)
            {
                case "Attacker":
                    {
                        data.LoadAttacker(childNode as XmlElement);
                    }
                    break;

                case "Defender":
                    {
                        data.LoadDefender(childNode as XmlElement);
                    }
                    break;

                case "Repeller":
                    {
                        data.LoadRepeller(childNode as XmlElement);
                    }
                    break;
            }
        }
        // Dictionary.Add throws ArgumentException if two Castle elements share a Level, so each
        // level must appear once per rule set.
        mCastleLevelValues.Add(level_name, data);
    }
    /// <summary>
    /// Each of these getters returns 0 when the level has no entry. A level missing from the XML
    /// therefore transfers nothing rather than failing.
    /// </summary>
    public float GetAttackerVictory(int castleLevel)
    {
        if (float.IsNaN(castleLevel))
        {
            return 0f;
        }
        StealingData steal = null;
        if ((mCastleLevelValues != null) && mCastleLevelValues.TryGetValue(castleLevel.ToString(), out steal))
        {
            return steal.AttackerVictory;
        }
        return 0f;
    }
    public float GetAttackerVictoryMinOfCapacity(int castleLevel)
    {
        if (float.IsNaN(castleLevel))
        {
            return 0f;
        }
        StealingData steal = null;
        if ((mCastleLevelValues != null) && mCastleLevelValues.TryGetValue(castleLevel.ToString(), out steal))
        {
            return steal.AttackerVictoryMinOfCapacity;
        }
        return 0f;
    }
    public float GetAttackerDefeat(int castleLevel)
    {
        if (float.IsNaN(castleLevel))
        {
            return 0f;
        }
        StealingData steal = null;
        if ((mCastleLevelValues != null) && mCastleLevelValues.TryGetValue(castleLevel.ToString(), out steal))
        {
            return steal.AttackerDefeat;
        }
        return 0f;
    }
    public float GetAttackerDefeatMinOfCapacity(int castleLevel)
    {
        if (float.IsNaN(castleLevel))
        {
            return 0f;
        }
        StealingData steal = null;
        if ((mCastleLevelValues != null) && mCastleLevelValues.TryGetValue(castleLevel.ToString(), out steal))
        {
            return steal.AttackerDefeatMinOfCapacity;
        }
        return 0f;
    }
    public float GetDefenderDefeat(int castleLevel)
    {
        if (float.IsNaN(castleLevel))
        {
            return 0f;
        }
        StealingData steal = null;
        if ((mCastleLevelValues != null) && mCastleLevelValues.TryGetValue(castleLevel.ToString(), out steal))
        {
            return steal.DefenderDefeat;
        }
        return 0f;
    }
    public float GetRepellerVictory(int castleLevel)
    {
        if (float.IsNaN(castleLevel))
        {
            return 0f;
        }
        StealingData steal = null;
        if ((mCastleLevelValues != null) && mCastleLevelValues.TryGetValue(castleLevel.ToString(), out steal))
        {
            return steal.RepellerVictory;
        }
        return 0f;
    }
    #endregion
}
/// <summary>
/// Describes one resource: display names, icons, colors, visuals, sound and the optional stealing
/// rules used to split resources after a fight.
/// </summary>
public class FResourceType
{
    #region Attributes
    /// <summary>
    /// Either the parsed rule set or the manager's shared definition named by Use. It is null when
    /// no Stealing child was loaded.
    /// </summary>
    protected FResourceTypeStealing mStealing;

    public int ID { get; set; }
    public string Name { get; set; }
    public string VisibleName { get; set; }
    public string LootTableName { get; set; }
    public string Icon { get; set; }
    public string MiniIcon { get; set; }
    public float ResourcesPerGem { get; protected set; }

    public bool CanBeStolen
    {
        get { return (mStealing != null); }
    }

    public string PortraitName { get; set; }
    public bool Meta { get; protected set; }

    public Color FlyoffTextColor { get; set; }
    public Color BarColorMidground { get; set; }
    public Color BarColorForeground { get; set; }
    public FVisualDefinition VisualDefinition { get; set; }
    public string SoundFX { get; set; }
    public int DebugClickAmount { get; set; }
    #endregion
    #region Methods
    /// <summary>
    /// Returns false only when Name is empty, and in that case nothing else is read. Children are
    /// handled in document order, so a later element of the same kind overwrites an earlier one.
    /// </summary>
    public bool LoadXml(XmlElement root, FResourceManager manager)
    {
        Name = root.GetAttribute("Name");
        if (string.IsNullOrEmpty(Name))
        {
            return false;
        }
        string v_name = root.GetAttribute("VisibleName");
        if (FUtil.Valid(v_name))
        {
            VisibleName = FLoc.GetString(v_name, false);
        }
        else
        {
            VisibleName = Name;
        }
        // The loot table name is derived, not read: a resource named Gold gets "Resource.Gold".
        LootTableName = "Resource." + Name;
        Icon = root.GetAttribute("Icon");
        // GetAttribute returns an empty string for a missing attribute, so a missing Icon becomes
        // ".png". An icon of "coin" becomes "coin.png", while "coin.png" is left as is.
        if (!Icon.Contains(".png"))
        {
            Icon += ".png";
        }
        MiniIcon = root.GetAttribute("MiniIcon");
        // MiniIcon falls back to the already suffixed Icon, so the following check leaves it
        // unchanged.
        if (string.IsNullOrEmpty(MiniIcon))
        {
            MiniIcon = Icon;
        }
        if (!MiniIcon.Contains(".png"))
        {
            MiniIcon += ".png";
        }
        // Unlike the icons, an empty portrait stays empty instead of becoming ".png".
        PortraitName = root.GetAttrib("Portrait", string.Empty);
        if (FUtil.Valid(PortraitName) && !PortraitName.Contains(".png"))
        {
            PortraitName += ".png";
        }
        Meta = root.GetAttrib("Meta", false);
        ResourcesPerGem = root.GetAttrib("ResourcesPerGem", 1);
        // These defaults are set before the child loop so that BarColorMidground or
        // BarColorForeground elements can override them. FlyoffTextColor gets no default here.
        BarColorMidground = Color.grey;
        BarColorForeground = Color.white;
        SoundFX = string.Empty;
        if (root.HasAttribute("SoundFX"))
        {
            SoundFX = root.GetAttribute("SoundFX");
        }
        DebugClickAmount = root.GetAttrib("DebugClickAmount", 100);
        foreach (XmlNode childNode in root.ChildNodes)
        {
            if (childNode.NodeType != XmlNodeType.Element)
            {
                continue;
            }

            if (childNode.Name == "Stealing")
            {
                mStealing = FResourceTypeStealing.LoadXml(childNode as XmlElement);
                // A Use reference replaces the parsed object with the manager's definition.
                // CanBeStolen then depends on whether that result is non-null.
                if ((mStealing != null) && FUtil.Valid(mStealing.Use))
                {
                    mStealing = manager.GetStealingDefinition(mStealing.Use);
                }
            }
            else if (childNode.Name == "FlyoffTextColor")
            {
                FlyoffTextColor = FUtil.ParseXMLColorNode(childNode as XmlElement);
            }
            else if (childNode.Name == "BarColorMidground")
            {
                BarColorMidground = FUtil.ParseXMLColorNode(childNode as XmlElement);
            }
            else if (childNode.Name == "BarColorForeground")
            {
                BarColorForeground = FUtil.ParseXMLColorNode(childNode as XmlElement);
            }
            else if (childNode.Name == "Visual")
            {
                VisualDefinition = FVisualDefinition.CreateFromXmlNode(childNode as XmlElement);
            }
        }
        return true;
    }
    /// <summary>
    /// Returns a fraction of quantity plus, for attackers, a fraction of capacity, using the values
    /// for the given castle level.
    /// </summary>
    public float GetStealAmount(bool amAttacker, bool wasVictorious, float quantity, float capacity, int castleLevel)
    {
        if (mStealing == null)
        {
            return 0f;
        }
        if (amAttacker)
        {
            if (wasVictorious)
            {
                // The two terms are added. With AttackerVictory 0.2, MinOfCapacity 0.05, quantity
                // 1000 and capacity 400, the result is 200 + 20 = 220.
                return (mStealing.GetAttackerVictory(castleLevel) * quantity) +
                                    (mStealing.GetAttackerVictoryMinOfCapacity(castleLevel) * capacity);
            }
            // On defeat the same rule applies with the defeat share of quantity and capacity.
            return (mStealing.GetAttackerDefeat(castleLevel) * quantity) +
                               (mStealing.GetAttackerDefeatMinOfCapacity(castleLevel) * capacity);
        }
        if (wasVictorious)
        {
            // players cannot steal from castles they defend.
            return 0f;
        }
        // A losing defender's loss has no capacity term: DefenderDefeat 0.1 with quantity 500
        // gives 50.
        return (mStealing.GetDefenderDefeat(castleLevel) * quantity);
    }
    /// <summary>
    /// Uses the Repeller Victory fraction of the level. For example, 0.25 with quantity 800 gives
    /// 200.
    /// </summary>
    public float GetRepelAmount(float quantity, int castleLevel)
    {
        if (mStealing == null)
        {
            return 0f;
        }

        return (mStealing.GetRepellerVictory(castleLevel) * quantity);
    }
    #endregion
}
/// <summary>
/// Each field starts at -1, which does not match a loaded resource ID until the field is assigned.
/// </summary>
public class FResourceIDCollection
{
    #region Attributes
    public int Food = -1;
    public int Gold = -1;
    public int Wood = -1;
    public int Stone = -1;
    public int Power = -1;
    public int Souls = -1;
    public int Medals = -1;
    public int Mana = -1;
    public int Gems = -1;
    public int Goods = -1;
    public int Water = -1;
    public int XP = -1;
    public int Inventory = -1;
    public int ProtectedInventory = -1;
    public int Brick = -1;
    #endregion
}
