/*
 * Holds one card level's cumulative XP threshold, play cost, upgrade cost, recipes, requirements
 * and upgrade effects, read from a Level element. Values the element omits come from the card
 * manager's default level at the same position, so FCard combines per-card overrides with shared
 * defaults. Requirements gate both applying effects and the failure text shown to the player.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class FCardLevel
{
    public static int cDefaultManaCost = FCardManager.DefaultManaCost;
    protected List<FUpgradeEffect> mEffects = new List<FUpgradeEffect>();
    public List<FLootRequirement> Requirements = new List<FLootRequirement>();
    public Dictionary<string, int> Recipes = new Dictionary<string, int>();

    public FCardLevel()
    {
    }

    #region Properties
    public int CostToPlay
    {
        get;
        set;
    }

    public int XP
    {
        get;
        set;
    }

    public FResourceBucket UpgradeCost
    {
        get;
        set;
    }

    public List<FUpgradeEffect> Effects
    {
        get { return mEffects; }
    }

    public string UpgradeString
    {
        get;
        set;
    }

    public string UpgradeData0
    {
        get;
        set;
    }

    public string UpgradeData1
    {
        get;
        set;
    }

    public string UpgradeData2
    {
        get;
        set;
    }
    #endregion

    public static FCardLevel CreateFromXmlNode(FCardManager manager, XmlElement root, int level)
    {
        FCardLevel upgrade = new FCardLevel();

        // Fallbacks used when the manager has no default level at this position: 1 XP, a cost of 1
        // gold and the manager's default mana cost.
        int defaultXP = 1;
        FResourceBucket defaultUpgradeCostBucket = new FResourceBucket();
        defaultUpgradeCostBucket.SetAmount(FApp.ResourceManager.ResourceIDs.Gold, 1f);
        int defaultCostToPlay = FCardManager.DefaultManaCost;

        // level is 1-based, so level 1 reads default entry 0; values below 1 also read entry 0.
        int defaultIndex = Mathf.Max(level - 1, 0);
        Dictionary<string, int> defaultRecipes = new Dictionary<string, int>();

        if (manager.DefaultCardLevels != null
            && manager.DefaultCardLevels.Count > defaultIndex)
        {
            defaultXP = manager.DefaultCardLevels[defaultIndex].XP;
            defaultUpgradeCostBucket = manager.DefaultCardLevels[defaultIndex].UpgradeCost;
            defaultCostToPlay = manager.DefaultCardLevels[defaultIndex].CostToPlay;
            defaultRecipes = manager.DefaultCardLevels[defaultIndex].Recipes;
        }

        upgrade.CostToPlay = root.GetAttrib("CostToPlay", defaultCostToPlay);
        upgrade.XP = root.GetAttrib("XP", defaultXP);
        // Starts from the default bucket; a Cost child replaces it and the last Cost child wins.
        upgrade.UpgradeCost = defaultUpgradeCostBucket;
        upgrade.UpgradeString = root.GetAttrib("UpgradeString", string.Empty);
        upgrade.UpgradeData0 = root.GetAttrib("UpgradeData0", string.Empty);
        upgrade.UpgradeData1 = root.GetAttrib("UpgradeData1", string.Empty);
        upgrade.UpgradeData2 = root.GetAttrib("UpgradeData2", string.Empty);

        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element)
            {
                continue;
            }
            XmlElement child = (XmlElement)node;

            if (node.Name == "Effect")
            {
                FUpgradeEffect effect = FUpgradeEffect.CreateFromXmlNode(child);
                if (effect != null)
                {
                    upgrade.Effects.Add(effect);
                }
            }
            else if (node.Name == "Require")
            {
                FLootRequirement requirement = FLootRequirement.CreateFromXml(child);
                if (requirement != null)
                {
                    upgrade.Requirements.Add(requirement);
                }
            }
            else if (node.Name == "Recipe")
            {
                string name = child.GetAttrib("Name", string.Empty);
                int count = child.GetAttrib("Count", 1);

                // Recipes with no Name are skipped; a repeated Name makes Dictionary.Add throw
                // ArgumentException.
                if (name != string.Empty)
                {
                    upgrade.Recipes.Add(name, count);
                }
            }
            else if (node.Name == "Cost")
            {
                upgrade.UpgradeCost = FResourceBucket.ParseXML(child);
            }
        }

        // Default recipes are used only when the element declares none, so declaring any recipe
        // replaces the whole default set rather than merging with it.
        if(upgrade.Recipes.Count <= 0)
        {
            foreach(KeyValuePair<string, int> kvp in defaultRecipes)
            {
                upgrade.Recipes.Add(kvp.Key, kvp.Value);
            }
        }
        return upgrade;
    }

    public bool CheckRequirements(FPlayer player)
    {
        int count = Requirements.Count;
        // Every requirement must pass, each evaluated against a fresh FLootContext for the player;
        // an empty list passes.
        for (int i = 0; i < count; i++)
        {
            bool passed = Requirements[i].Evaluate(new FLootContext(player));
            if (!passed)
            {
                return false;
            }
        }

        return true;
    }

    public string GetFailedRequirement(FPlayer player)
    {
        string requirementString = string.Empty;
        int count = Requirements.Count;
        // Unlike CheckRequirements, keeps going after a failure so the text lists every failing
        // requirement, one per line; it is empty when all pass.
        for (int i = 0; i < count; i++)
        {
            bool passed = Requirements[i].Evaluate(new FLootContext(player));
            if (!passed)
            {
                requirementString = requirementString + Requirements[i].GetFailString() + "\n";
            }
        }
        return requirementString;
    }

    public void Apply(FPlayer player, bool skipRequirements = false)
    {
        // Effects apply in declaration order, all or none depending on the requirement check.
        if (skipRequirements || CheckRequirements(player))
        {
            for (int i = 0; i < mEffects.Count; i++)
            {
                mEffects[i].ApplyPlayer(player, true);
            }
        }
    }

    public string GetUpgradeString()
    {
        string upgradeString = string.Empty;

        // A localized format string filled with the three data values takes precedence; otherwise
        // each effect's apply text is listed, one per line.
        if (FUtil.Valid(UpgradeString))
        {
            upgradeString = FLoc.Format(UpgradeString, UpgradeData0, UpgradeData1, UpgradeData2);
        }
        else if (Effects != null)
        {
            for (int i = 0; i < Effects.Count; i++)
            {
                upgradeString = upgradeString + Effects[i].GetApplyInfo() + "\n";
            }
        }

        return upgradeString;
    }
}
