using Newtonsoft.Json;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A group of levels with something in common.
/// </summary>
public class FRegion
{
    /// <summary>
    /// Our levels.
    /// </summary>
    protected List<FCampaignLevel> mLevels = null;
    public List<FCampaignLevel> Levels
    {
        get { return mLevels; }
    }

    /// <summary>
    /// Our territories.
    /// </summary>
    protected List<FTerritoryData> mTerritories = null;
    public List<FTerritoryData> Territories
    {
        get { return mTerritories; }
    }

    /// <summary>
    /// Dictionary containing each level, hashed by their key.
    /// </summary>
    protected Dictionary<string, FCampaignLevel> mLevelDictionary = null;

    /// <summary>
    /// Constructor.
    /// </summary>
    public FRegion()
    {
    }

    /// <summary>
    /// The file name of this region.
    /// </summary>
    public string Name
    {
        get;
        set;
    }

    /// <summary>
    /// The name of our node on the main campaign page.
    /// </summary>
    public string NodeName
    {
        get;
        set;
    }

    /// <summary>
    /// The name of the game object shown for the non-corrupted version of this region.
    /// (or resolve to just a GameObject, if no corruption).
    /// </summary>
    public string GOVisual
    {
        get;
        set;
    }

    /// <summary>
    /// The name of the game object shown for the corrupted version of this region.
    /// </summary>
    public string CorruptedGOVisual
    {
        get;
        set;
    }

    public bool GuildFortress
    {
        get;
        set;
    }
    
    /// <summary>
    /// Fails when Name or NodeName is missing; in that case the level and territory lists and the
    /// dictionary are not created, so they stay null.
    /// </summary>
    public bool LoadXml(XmlElement root)
    {
        this.Name = root.GetAttribute("Name");
        if (!FUtil.Valid(this.Name))
        {
            return false;
        }

        this.NodeName = root.GetAttrib<string>("NodeName", String.Empty);
        this.GOVisual = root.GetAttrib<string>("GOVisual", String.Empty);
        this.CorruptedGOVisual = root.GetAttrib<string>("CorruptedGOVisual", String.Empty);
        this.GuildFortress = root.GetAttrib<bool>("GuildFortress", false);
        if (!FUtil.Valid(this.NodeName)) 
        {
            return false;
        }

        // Each load rebuilds the lists and the dictionary from scratch, so calling it again throws
        // away anything loaded earlier.
        this.mLevels = new List<FCampaignLevel>();
        this.mTerritories = new List<FTerritoryData>();
        this.mLevelDictionary = new Dictionary<string, FCampaignLevel>();
        foreach (XmlNode node in root.ChildNodes) {
            if (node.NodeType != XmlNodeType.Element) {
                continue;
            }

            XmlElement child = node as XmlElement;
            // Only elements named Level or Territory are used. Every other child element is
            // skipped without an error.
            if (child.Name == "Level") {
                FCampaignLevel level = this.LoadLevelXml(child);
                // LoadLevelXml returns null only when allocation fails. A level whose own LoadXml
                // fails is still returned but is not added to mLevels, so loading continues past
                // it.
                if (null == level) { // error!
                    return false;
                }
            }
            else if (child.Name == "Territory") {
                FTerritoryData data = new FTerritoryData();
                // The result of the territory's LoadXml is ignored, and the territory is added
                // either way.
                data.LoadXml(child);
                this.mTerritories.Add(data);
            }
        }
        return true;
    }
        
    /// <summary>
    /// Gives the level the shared next ID. The counter only advances when the level loads, so a
    /// failed level leaves the same ID free for the next one. For example, with mNextID at 5, a
    /// failed level gets ID 5, and the next good level also gets 5 and moves the counter to 6.
    /// </summary>
    public FCampaignLevel LoadLevelXml(XmlElement child)
    {
        FCampaignLevel level = new FCampaignLevel();
        if (null == level)  {
            return null;
        }
        level.ID = FCampaignManager.mNextID;

        bool success = level.LoadXml(child);
        if (success) {
            mLevels.Add(level);
            ++FCampaignManager.mNextID;
        }

        return level;
    }

    /// <summary>
    /// Must run after LoadXml, because it uses the dictionary created there. Levels are keyed by
    /// AlternateKey, and Dictionary.Add throws on a duplicate or null key.
    /// </summary>
    public void PostLoad(FCampaignManager mgr)
    {
        for (int i=0; i<mLevels.Count; ++i) {
            if (!mLevels[i].FinishLoad(mgr)) {

                if (FUtil.Valid(mLevels[i].AlternateKey)) {
                }
            }
            // Add dictionary entry with alternate key on top.
            this.mLevelDictionary.Add(mLevels[i].AlternateKey, mLevels[i]);
        }
    }

    /// <summary>
    /// Searches the dictionary values one by one instead of looking up by key. That gives the same
    /// result as GetLevel(name), but in linear time.
    /// </summary>
    public FCampaignLevel GetLevelFromFilename(string name) {
        foreach (KeyValuePair<string, FCampaignLevel> kvp in this.mLevelDictionary) {
            if (kvp.Value.AlternateKey == name) {
                return kvp.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// Gets the level of the relevant name.
    /// </summary>
    public FCampaignLevel GetLevel(string name)
    {
        // TryGetValue leaves level null when the key is missing, so unknown names return null.
        FCampaignLevel level;
        this.mLevelDictionary.TryGetValue(name, out level);
        return level;
    }

    public FCampaignLevel GetLevel(int id) {
        if (null != mLevels) {
            for (int i = 0; i < mLevels.Count; ++i) {
                if (mLevels[i].ID == id) {
                    return mLevels[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Matches on the level ID, the same way GetLevel(int) does.
    /// </summary>
    public FCampaignLevel GetStoryLevel(int storyLevel)
    {
        for (int i=0; i<mLevels.Count; ++i) {
            if (mLevels[i].ID == storyLevel)
            {
                return mLevels[i];
            }
        }
        return null;
    }
}
