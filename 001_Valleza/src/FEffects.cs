/*
 * Builds unlock rewards from XML and applies them to player data. Each child element of an effect
 * list is matched by its element name to a registered FEffect subclass, created through that
 * subclass's parameterless constructor, and then filled by its LoadXml; elements with unknown
 * names or failed loads are skipped. FEffectList.Apply runs every loaded effect against an
 * FPlayerData. The list's query methods gather announcement strings or the first unit type,
 * upgrade or visual any effect reports. FEffectUnlockCardSlot produces its announcement only after
 * Apply has run, so strings should be gathered after applying.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Reflection;

/// <summary>
/// Base for all effects: by default an effect applies nothing, accepts any XML and reports no
/// unlock.
/// </summary>
public class FEffect
{
	/// <summary>
	/// Maps XML element names to constructors; the static constructor fills it once, before any
	/// other member of the class runs.
	/// </summary>
	protected static Dictionary<string, ConstructorInfo> mEffectConstructors;

	// create the mapping of node names to constructors
	static FEffect()
    {
        mEffectConstructors = new Dictionary<string, ConstructorInfo>();
		AddConstructorInfo("UnlockLevel", typeof(FEffectUnlockLevel));
		AddConstructorInfo("UnlockNextLevel", typeof(FEffectUnlockNextLevel));
		AddConstructorInfo("UnlockCard", typeof(FEffectUnlockCard));
		AddConstructorInfo("UnlockUnit", typeof(FEffectUnlockUnit));
		AddConstructorInfo("UnlockUpgrade", typeof(FEffectUnlockUpgrade));
		AddConstructorInfo("UnlockCardSlot", typeof(FEffectUnlockCardSlot));
		AddConstructorInfo("UnlockCiv", typeof(FEffectUnlockCiv));
		AddConstructorInfo("UnlockAmbassadorSlot", typeof(FEffectUnlockAmbassadorSlot));
    }
	
	public static FEffect AllocateForXmlNode(XmlElement root)
	{
		
		string name = root.Name;
		if (name == null)
		{
			return null;
		}
		
		ConstructorInfo constructor;
		// An element whose name has no registered effect yields null, which CreateFromXmlNode
		// passes on and FEffectList skips.
		if (!mEffectConstructors.TryGetValue(name, out constructor))
		{
		    return null;
		}
		
		// Invoking with null arguments calls the parameterless constructor that AddConstructorInfo
		// found.
		return constructor.Invoke(null) as FEffect;
	}
	
	public static void AddConstructorInfo(string name, Type type)
	{
		// Type.EmptyTypes selects the public parameterless constructor; a type without one is
		// skipped silently, and its element name stays unknown.
		ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
		if (constructor == null)
		{
			return;
		}
		
		// Registering the same name twice makes Dictionary.Add throw.
		mEffectConstructors.Add(name, constructor);
	}
	
	public static FEffect CreateFromXmlNode(XmlElement root)
	{
		FEffect effect = AllocateForXmlNode(root);
		if (effect == null)
		{
			return null;
		}
		
		// The effect is discarded when its own LoadXml returns false, for example when a required
		// attribute is missing.
		bool loaded = effect.LoadXml(root);
		if (!loaded)
		{
			return null;
		}
		
		return effect;
	}
	
	public virtual bool Apply(FPlayerData playerData) { return true; }

	public virtual bool LoadXml(XmlElement root) { return true; }
	
	public virtual string GetUnlockString() { return string.Empty; }
	
	public virtual FItemType GetUnlockItemType() { return null; }

	public virtual FUpgrade GetUnlockUpgrade() { return null; }
	
	public virtual FNode GetUnlockVisual () { return null; }
}

public class FEffectUnlockLevel : FEffect
{
	public string LevelName { get; set; }
	
	public override bool Apply(FPlayerData playerData)
	{
		FCampaignLevel level = FApp.CampaignManager.GetLevel(LevelName);
		if (level == null)
		{
			return false;
		}
		// Unlocks by the level's AlternateKey, not by the Name attribute used for the lookup.
		playerData.UnlockLevel(level.AlternateKey, false);
		return true;
	}	
	
	public override bool LoadXml(XmlElement root)
	{
		// A null Name rejects the effect at load time.
		LevelName = root.GetAttrib("Name");
		if (LevelName == null)
		{
			return false;
		}
		return true;
	}
	
	public override string GetUnlockString()
	{
		FCampaignLevel level = FApp.CampaignManager.GetLevel(LevelName);
		if (level == null)
		{
			return string.Empty;
		}
		return FLoc.Format("UnlockLevelAnnounce", level.VisibleName(FWorld.MapSubtype.None));
	}
}

public class FEffectUnlockNextLevel : FEffect
{
	public string LevelFilename { get; set; }
	
	public bool UnlockWithFastForwardToLevel { get; set; }
	
	public override bool Apply(FPlayerData playerData)
	{
		// Apply fails when FUtil.Valid rejects the filename or when the filename matches no
		// campaign level.
		if (!FUtil.Valid(LevelFilename))
		{
			return false;
		}
		FCampaignLevel level = FApp.CampaignManager.GetLevelFromFilename(LevelFilename);
		if (level == null)
		{
			return false;
		}
		playerData.UnlockLevel(level.AlternateKey, false);
		return true;
	}	
	
	public override bool LoadXml(XmlElement root)
	{
		// Both attributes have defaults, so this effect always loads, and a bad filename only
		// shows up when Apply or GetUnlockString looks the level up.
		LevelFilename = root.GetAttrib("LevelFilename", string.Empty);
		UnlockWithFastForwardToLevel = root.GetAttrib("UnlockWithFastForwardToLevel", false);
		return true;
	}
	
	public override string GetUnlockString()
	{
		if (!FUtil.Valid(LevelFilename))
		{
			return string.Empty;
		}
		FCampaignLevel level = FApp.CampaignManager.GetLevelFromFilename(LevelFilename);
		if (level == null)
		{
			return string.Empty;
		}
		return FLoc.Format("UnlockLevelAnnounce", level.VisibleName(FWorld.MapSubtype.None));
	}
}

public class FEffectUnlockUnit : FEffect
{
	public string UnitName { get; set; }
	

	public override bool Apply(FPlayerData playerData)
	{
		FItemType type = FApp.ItemTypeManager.GetDefaultType(UnitName);
		if (type == null)
		{
			return false;
		}
		
		type.Unlock();
		
		// The achievement name is "Unlock" followed by the unit name, so a unit named X maps to
		// the achievement UnlockX.
		string achievementName = "Unlock" + UnitName;
		if (!FAchievementManager.IsComplete(achievementName))
		{
			// Progress is set straight to cMaxProgress; the IsComplete check skips achievements
			// that already report complete.
			FAchievementManager.SetProgress(achievementName, FAchievement.cMaxProgress);
		}
		
		return true;
	}
	
	public override bool LoadXml(XmlElement root)
	{
		UnitName = root.GetAttrib("Name");
		if (UnitName == null)
		{
			return false;
		}
		return true;
	}
	
	public override string GetUnlockString()
	{
		FItemType type = FApp.ItemTypeManager.GetDefaultType(UnitName);
		if (type == null)
		{
			return string.Empty;
		}
		return FLoc.Format("UnlockUnitAnnounce", type.VisibleName);
	}
	
	public override FItemType GetUnlockItemType()
	{
		return FApp.ItemTypeManager.GetDefaultType(UnitName);
	}
	
	public override FNode GetUnlockVisual()
	{
		FItemType type = FApp.ItemTypeManager.GetDefaultType(UnitName);
		if (type == null) return null;
		// Builds a new visual at the default tile size on each call.
		return type.CreateVisual(null, FWorld.cDefaultTileSize);
	}
}

public class FEffectUnlockCard : FEffect
{
	public string CardName { get; set; }
	
	public int XP { get; set; }	
	
	public override bool Apply(FPlayerData playerData)
	{
		if (!FUtil.Valid(CardName))
		{
			return false;
		}
		// An already unlocked card is left alone, so re-applying neither calls UnlockCard again
		// nor adds the card to the world a second time.
		if (!playerData.IsCardUnlocked(CardName))
		{
			// The world is told about the card only when a world exists, while the player data is
			// always updated.
			if (FApp.World != null)
			{
				FApp.World.AddUnlockedCard(CardName);
			}
			playerData.UnlockCard(CardName, XP, null);
		}
		return true;
	}

	public override bool LoadXml(XmlElement root)
	{
		CardName = root.GetAttrib("Name");
		if (!FUtil.Valid(CardName))
		{
			return false;
		}
		// XP defaults to 1 when the attribute is absent.
		XP = root.GetAttrib("XP", 1);
		return true;
	}

	public override string GetUnlockString()
	{
		if (!FUtil.Valid(CardName))
		{
			return string.Empty;
		}
		return FLoc.Format("UnlockCardAnnounce", FLoc.GetString("Card." + CardName + ".VisibleName", false));
	}
}

public class FEffectUnlockUpgrade : FEffect
{
	public string UpgradeName { get; set; }
	
	public bool OwnUpgrade { get; set;}
	
	public override bool Apply(FPlayerData playerData)
	{
		FUpgrade upgrade = FApp.UpgradeManager.GetUpgrade(UpgradeName);
		if (upgrade == null)
		{
			return false;
		}
		// Owning is a separate step after unlocking, taken only when the Own attribute was true.
		upgrade.Unlock(playerData);
		if (OwnUpgrade)
		{
			upgrade.MakeOwned(playerData);
		}
		return true;
	}

	public override bool LoadXml(XmlElement root)
	{
		UpgradeName = root.GetAttrib("Name");
		// Own is read before the name check, but a null name still rejects the effect.
		OwnUpgrade = root.GetAttrib("Own", false);
		if (UpgradeName == null)
		{
			return false;
		}
		return true;
	}
	
	public override string GetUnlockString()
	{
		FUpgrade upgrade = FApp.UpgradeManager.GetUpgrade(UpgradeName);
		if (upgrade == null)
		{
			return string.Empty;
		}
		return FLoc.Format("UnlockUpgradeAnnounce", upgrade.VisibleName);
	}
	
	public override FUpgrade GetUnlockUpgrade()
	{
		return FApp.UpgradeManager.GetUpgrade(UpgradeName);
	}
	
	public override FNode GetUnlockVisual()
	{
		FUpgrade u = FApp.UpgradeManager.GetUpgrade(UpgradeName);
		if (u != null)
			return u.VisualDefinition.AllocateNode();
		return null;
	}
}

public class FEffectUnlockCardSlot : FEffect
{
	public int SlotCountCheck { get; set; }
	
	/// <summary>
	/// Records whether the last Apply actually added a slot; LoadXml resets it, so a freshly loaded
	/// effect announces nothing.
	/// </summary>
	protected bool slotCountUpgraded = false;


	public override bool Apply(FPlayerData playerData)
	{
		// The result of UnlockCardSlot decides whether GetUnlockString announces anything, while
		// Apply itself always reports success.
		slotCountUpgraded = playerData.UnlockCardSlot(SlotCountCheck);
		return true;
	}

	public override bool LoadXml(XmlElement root)
	{
		SlotCountCheck = root.GetAttrib("SlotCountCheck", 0);
		slotCountUpgraded = false;
		return true;
	}
	
	public override string GetUnlockString()
	{
		if (slotCountUpgraded)
		{
			return FLoc.GetString("UnlockCardSlotAnnounce", false);
		}
		return string.Empty;
	}
}

public class FEffectGrantResource : FEffect
{
	public int ResourceTypeID { get; set; }
	
	public int Amount { get; set; }
	
	public override bool Apply(FPlayerData playerData)
	{
		return true;
	}

	public override bool LoadXml(XmlElement root)
	{
		return true;
	}
}

public class FEffectUnlockCiv : FEffect
{
	public string CivName { get; set; }

	public override bool Apply(FPlayerData playerData)
	{
		// A civ that can't be found is ignored, and the effect still reports success.
		FCiv civ = GetCiv();
		if (civ != null)
		{
			civ.Unlock();
		}
		return true;
	}

	public override bool LoadXml(XmlElement root)
	{
		CivName = root.GetAttrib("Name", string.Empty);
		return true;
	}

	public override string GetUnlockString()
	{
		FCiv civ = GetCiv();
		if (civ == null)
		{
			return string.Empty;
		}
		return FLoc.Format("UnlockCivAnnounce", civ.VisibleName);
	}
	
	protected FCiv GetCiv()
	{
		// When CivManager is null, Apply does nothing and GetUnlockString returns an empty string.
		if (FApp.CivManager == null)
		{
			return null;
		}
		return FApp.CivManager.GetCiv(CivName);		
	}
}

public class FEffectUnlockAmbassadorSlot : FEffect
{
	// -- FEffect --
	
	public override bool Apply(FPlayerData playerData)
	{
		playerData.UnlockAmbassadorSlot();
		return true;
	}
	
	public override string GetUnlockString()
	{
		return FLoc.GetString("UnlockAmbassadorAnnounce", false);
	}
}

public class FEffectList
{
	/// <summary>
	/// Effects are kept in document order, and the query methods below scan them in this order.
	/// </summary>
	protected List<FEffect> mEffects = new List<FEffect>();

	public bool Apply(FPlayerData playerData)
	{
		foreach (FEffect d in mEffects)
		{
			// Results from individual effects are ignored, so a failing effect doesn't stop the
			// rest, and the list always returns true.
			d.Apply(playerData);
		}
		return true;
	}
	
	public int GetNumEffects()
	{
		return mEffects.Count;
	}
	
	/// <summary>
	/// No bounds check is made; the index must be below GetNumEffects.
	/// </summary>
	public FEffect GetEffect(int index)
	{
		return mEffects[index];
	}
	
	/// <summary>
	/// Skips non-element children, such as comments and text, and elements that no effect could
	/// load from; this method never returns false.
	/// </summary>
	public bool LoadXml(XmlElement root)
	{
		foreach (XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element)
			{
				continue;
			}
			XmlElement element = node as XmlElement;
			FEffect effect = FEffect.CreateFromXmlNode(element);
			if (effect == null)
			{
				continue;
			}
			mEffects.Add(effect);
		}
		return true;
	}
	
	public static FEffectList CreateFromXml(XmlElement root)
	{
		FEffectList list = new FEffectList();
		bool loaded = list.LoadXml(root);
		if (!loaded)
		{
			return null;
		}
		
		return list;
	}
	
	public void GetUnlockStrings(List<string> r)
	{
		foreach (FEffect d in mEffects)
		{
			string str = d.GetUnlockString();
			// Effects with nothing to announce add nothing, so r may get fewer strings than there
			// are effects; anything already in r is kept.
			if (!string.IsNullOrEmpty(str))
			{
				r.Add(str);
			}
		}
	}
	
	/// <summary>
	/// Returns the first non-null item type in list order; for [UnlockCard, UnlockUnit], the card
	/// yields null and the unit's type is returned.
	/// </summary>
	public FItemType GetUnlockItemType()
	{
		FItemType type = null;
		for (int i = 0; i < mEffects.Count; i++)
		{
			type = mEffects[i].GetUnlockItemType();
			if (type != null)
			{
				return type;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Same first-match scan as GetUnlockItemType, but for upgrades.
	/// </summary>
	public FUpgrade GetUnlockUpgrade()
	{
		FUpgrade upgrade = null;
		for (int i = 0; i < mEffects.Count; i++)
		{
			upgrade = mEffects[i].GetUnlockUpgrade();
			if (upgrade != null)
			{
				return upgrade;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The first effect that produces a visual wins; with a unit effect listed before an upgrade
	/// effect, the unit supplies it.
	/// </summary>
	public FNode GetUnlockVisual()
	{
		FNode n = null;
		for (int i = 0; i < mEffects.Count; i++)
		{
			n = mEffects[i].GetUnlockVisual();
			if (n != null)
				return n;
		}
		return null;
	}
}
