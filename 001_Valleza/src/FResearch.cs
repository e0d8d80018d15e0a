using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using UnityEngine;

public class FResearch
{
    /// <summary>
    /// The parent player block.
    /// </summary>
    public FPlayer Player
    {
        get;
        set;
    }

    /// <summary>
    /// The civ that owns this. Can be NULL.
    /// </summary>
    public FCiv Civ
    {
        get;
        set;
    }

    /// <summary>
    /// The short name.
    /// </summary>
    public string Name
    {
        get;
        set;
    }

    /// <summary>
    /// The visible name.
    /// </summary>
    public string VisibleName
    {
        get;
        set;
    }

    /// <summary>
    /// A blurb of text describing what this research does exactly.
    /// </summary>
    public string Details
    {
        get;
        set;
    }

    /// <summary>
    /// If set, this research is only available if the prereq research is available too.
    /// </summary>
    public string Prereq
    {
        get;
        set;
    }

    /// <summary>
    /// If set, this research is only available if the exclusive prereq research is NOT available.
    /// </summary>
    public string ExclusivePrereq
    {
        get;
        set;
    }

    /// <summary>
    /// The cost of this research.
    /// </summary>
    public FResourceBucket Cost
    {
        get;
        set;
    }

    /// <summary>
    /// Visual definition, maybe NULL.
    /// </summary>
    public FVisualDefinition VisualDefinition
    {
        get;
        set;
    }

    /// <summary>
    /// Returns the icon for display.
    /// </summary>
    public string Icon
    {
        get 
        {
            if (null == this.VisualDefinition)
            {
                return null;
            }

            return this.VisualDefinition.Sprite;
        }
    }


    /// <summary>
    /// True if this research's effect hs been applied.
    /// </summary>
    public bool Active
    {
        get;
        set;
    }

    /// <summary>
    /// The rank, if repeatable.
    /// </summary>
    public int Rank
    {
        get;
        set;
    }

    /// <summary>
    /// The maximum rank.
    /// </summary>
    public int MaximumRank
    {
        get;
        set;
    }

    /// <summary>
    /// The name of the hero type that takes the place of the mage slot.
    /// </summary>
    public string HeroType
    {
        get;
        set;
    }

    /// <summary>
    /// The time (seconds)to perform this research.
    /// </summary>
    public float TrainTime
    {
        get;
        set;
    }

    /// <summary>
    /// True if this research can be queued, false if not.
    /// </summary>
    public bool AllowQueues
    {
        get;
        set;
    }

    /// <summary>
    /// The effects that this research has
    /// </summary>
    protected List<FUpgradeEffect> mEffects = new List<FUpgradeEffect>();

    /// <summary>
    /// Attempts to load from the given xml.
    /// </summary>
    public virtual bool LoadXml(XmlElement root)
    {
        this.Name = root.GetAttrib<string>("Name", String.Empty);

        // Civ is left null when the attribute is empty or the name cannot be resolved. Available()
        // treats a null Civ as usable by any civ.
        this.Civ = null;
        string civName = root.GetAttrib<string>("Civ", String.Empty);
        if (FUtil.Valid(civName)) {
            this.Civ = FApp.CivManager.GetCiv(civName);

            if (null == this.Civ) {
            }
        }

        // The localized strings are looked up before Name is checked, so an empty Name still
        // produces lookups for keys like "Research..VisibleName".
        this.VisibleName = FLoc.GetString("Research." + this.Name + ".VisibleName", true);

        this.Details = FLoc.GetString("Research." + this.Name + ".Details", true);

        if (!FUtil.Valid(this.Name)) {
            return false;
        }

        this.Prereq = root.GetAttrib<string>("Prereq", String.Empty);
        this.ExclusivePrereq = root.GetAttrib<string>("ExclusivePrereq", String.Empty);
        this.HeroType = root.GetAttrib<string>("HeroType", String.Empty);
        this.TrainTime = root.GetAttrib<float>("TrainTime", 0.0f);
        this.AllowQueues = root.GetAttrib<bool>("AllowQueues", true);

        // Run over our children.  They include the list of resources for our cost, and the effects of this research.
        foreach (System.Xml.XmlNode node in root.ChildNodes) {
            if (node.NodeType != XmlNodeType.Element) {
                continue;
            }

            System.Xml.XmlElement child = node as System.Xml.XmlElement;
            if (node.Name == "Cost") {
                // If there is more than one Cost element, the last one wins. If there is none,
                // Cost stays null.
                this.Cost = FResourceBucket.ParseXML(child);
            }
            else if (node.Name == "Effect") {
                // Effects are appended to the list and never cleared, so calling LoadXml twice on
                // the same instance doubles them.
                FUpgradeEffect effect = FUpgradeEffect.CreateFromXmlNode(child);
                if (null != effect) {
                    this.mEffects.Add(effect);
                }
            }
            else if (node.Name == "Visual") {
                this.VisualDefinition = FVisualDefinition.CreateFromXmlNode(child);
            }
        }

        // Per-player state is reset at the end of loading; the owning player sets Player
        // afterwards.
        this.Player = null;
        this.Active = false;
        this.Rank = 0;
        this.MaximumRank = 0;

        return true;
    }

    /// <summary>
    /// Returns true if the prereq for this research is active.
    /// </summary>
    public bool IsPrereqActive()
    {
        // If no prereq, there is nothing active.
        if (!FUtil.Valid(this.Prereq)) {
            // This returns false when there is no prereq. Callers that need "no prereq" to count
            // as satisfied must check that case themselves.
            return false;
        }

        // One of our prereqs is there.  Hopefully.
        FResearch res = this.Player.GetResearch(Prereq);

        if (null == res) {
            return false;
        }

        return res.Active;
    }

    /// <summary>
    /// Returns true if this research is available for the given player.
    /// </summary>
    public bool Available()
    {
        // If this has already been done, it isn't available.
        if (this.Active) {
            return false;
        }

        // If no player, then this isn't available.
        if (null == this.Player) {
            return false;
        }

        // If the Civ is different, then we don't have access to this.
        if (null != this.Civ) {
            if (this.Player.Civ != this.Civ) {
                return false;
            }
        }

        // If this research requires another research, and that research isn't available, we can't do this.
        if (FUtil.Valid(this.Prereq)) {
            FResearch prereq = this.Player.GetResearch(Prereq);
            if ((null == prereq) || (!prereq.Active)) {
                return false;
            }
        }

        // If this research requires us to NOT have another research, and we have that research, we can't do this.
        if (FUtil.Valid(this.ExclusivePrereq)) {
            FResearch exclusivePrereq = this.Player.GetResearch(ExclusivePrereq);

            // A missing exclusive research does not block this one. Only an exclusive research
            // that exists and is active does.
            if ((null != exclusivePrereq) && (exclusivePrereq.Active)) {
                return false;
            }
        }

        // Yep.  We are available.
        return true;
    }

    /// <summary>
    /// Returns true if the player can afford this research, false if not.
    /// </summary>
    public bool CanAfford()
    {
        if (null == this.Player) {
            return false;
        }

        return this.Player.CanPayResourceAmount(this.Cost);
    }

    /// <summary>
    /// Attempts to perform this research.  If it succeeds, the research starts.  If the amount failed, it is not possible to do this research.
    /// </summary>
    /// <returns>True if successful, false if it failed.</returns>
    public bool Purchase(FSquad squad, out string failMessage)
    {
        // Several failure paths below return false with failMessage still empty; they only play
        // the fail sound, or do nothing at all.
        failMessage = String.Empty;
        if (null != squad) {
            // Only allow one active train per squad if the squad is a building that doesn't allow queued purchases for this
            // research.
            if (!squad.Type.AllowQueuedTrains) {
                // This reads squad.AI before the null check on AI further down, so a squad with no
                // AI needs AllowQueuedTrains set to get past this point.
                if (squad.AI.GetActionCountByType(FSquadAction.Types.Train) > 0) {
                    FApp.SoundManager.PlaySoundSet("UIFail");
                    return false;
                }
            }

            // If this squad is currently upgrading something, we should fail.
            if (null != squad.AI && squad.AI.IsUpgrading) {
                FResearch r = squad.AI.GetFirstActiveResearch();
                if (null != r) {
                    failMessage = FLoc.Format("Research.SquadIsResearching",
                        squad.Type.VisibleName,
                        r.VisibleName);
                }
                else {
                    failMessage = FLoc.Format("Research.SquadIsUpgrading",
                        squad.Type.VisibleName);
                }
                FApp.SoundManager.PlaySoundSet("UIFail");
                return false;
            }

            // If this squad is currently researching something and the current research the squad is doing doesn't allow more
            // queued research, we should fail.
            if (null != squad.AI && squad.AI.IsResearching) {
                FResearch r = squad.AI.GetFirstActiveResearch();
                if (null != r) {
                    if (!r.AllowQueues) {
                        failMessage = FLoc.Format("Research.SquadIsResearching",
                            squad.Type.VisibleName,
                            r.VisibleName);
                        FApp.SoundManager.PlaySoundSet("UIFail");
                        return false;
                    }
                }
            }

            // If the squad isn't capable of allowing this unit, we cannot do this train, despite appearances.
            if (squad.IsFull() || (squad.GetNumberAvailableSlots(-1) <= 0)) {
                // No more units allowed to be created.  Thanks.
                if (squad.IsType(FApp.ItemTypeManager.AbstractTypeIDs.Building)) {
                    failMessage = FLoc.Format("Train.BuildingIsFull",
                        squad.Type.VisibleName);
                }
                else {
                    failMessage = FLoc.Format("Train.HeroIsFull",
                        squad.Type.VisibleName);
                }
                return false;
            }
        }

        // If the research isn't possible to perform, for some reason, we should fail.

        if (!this.Available()) {
            failMessage = FLoc.Format("Research.NotAvailable",
                this.VisibleName);
            return false;
        }

        // If the requested research is already being researched, we should fail.
        float time;
        if (null != squad) {
            if (squad.Player.IsResearching(this, out time)) {
                failMessage = FLoc.Format("Research.AlreadyResearching",
                        this.VisibleName);
                return false;
            }
        }

        // If the player can't pay the costs associated with this research, we should also fail.
        if (null != squad) {
            // This checks this.Player's resources, not squad.Player's, so the two are assumed to
            // be the same player.
            if (!this.Player.CanPayResourceAmount(this.Cost)) {
                failMessage = FLoc.Format("Research.CannotAfford",
                    this.VisibleName);
                return false;
            }

            // This returns whatever DoResearch returns; no payment is made in this method.
            return squad.AI.DoResearch(this);
        }
        else {
            this.Apply();
        }

        return true;
    }

    /// <summary>
    /// Applies this research.  Researchs must be researched, or there is no point.
    /// </summary>
    public void Apply()
    {
        // The Active guard makes Apply idempotent, so effects are never applied twice.
        if (this.Active) {
            return;
        }

        for (int i = 0; i < this.mEffects.Count; ++i) {
            this.mEffects[i].ApplyPlayer(this.Player, false);
        }

        this.Active = true;
    }

    /// <summary>
    /// Un-applies this research.  Used for lab upgrades.
    /// </summary>
    public void Unapply()
    {
        // Mirrors Apply: effects are removed only if they were applied, and the flag is cleared
        // afterwards.
        if (!this.Active) {
            return;
        }

        for (int i = 0; i < this.mEffects.Count; ++i) {
            this.mEffects[i].UnapplyPlayer(this.Player);
        }

        this.Active = false;
    }

    /// <summary>
    /// Calculates our rank and maximum rank for UI.
    /// </summary>
    public void CalculateRank()
    {
        // Compute the current rank of this node and the maximum rank.
        if (null == this.Player) {
            return;
        }

        // Rank is the depth in the prereq chain: a root is 0, its child is 1, and so on. Prereq
        // ranks must be calculated first, because this reads the parent's Rank as it is now.
        if (!FUtil.Valid(this.Prereq)) {
            this.Rank = 0;
        }
        else {
            // Grab my prereqs active rank, and add 1 to it.  
            FResearch parentResearch = this.Player.GetResearch(Prereq);
            if (null == parentResearch) {
                this.Rank = 0;
            }
            else {
                this.Rank = parentResearch.Rank + 1;
            }
        }

        // Now, we check children.  Anyone whose prereq is this node?
        // We step down to the deepest branch and count each level as
        // we step, and that is the maxRank.
        FResearch node = this;
        this.MaximumRank = this.Rank;
        while (true) {
            FResearch child = this.Player.FindChildResearch(node);
            if (null == child) {
                break;
            }
            ++this.MaximumRank;
            node = child;
        }
    }

    /// <summary>
    /// Returns the background to use for this research.
    /// </summary>
    public string GetButtonBackgroundPrefix()
    {
        return "PortraitBgEarth";
    }
}
