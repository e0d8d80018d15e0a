using System;
using System.Collections.Generic;
using System.Xml;
using Valleza.Server.Data;

/// <summary>
/// The player's saved progress: resources, inventory, cards, levels, civs, upgrades, timers and
/// choices. Changes mark it NeedSave; Save(false) queues a save; FApp's Update then writes it
/// with RealSave to the active profile's file.
/// </summary>
public class FPlayerData
{
	public static int DefaultNumberOfCardSlots = 4;

	protected List<Action> mSavedCallbacks = new List<Action> ();

	public Guid PlayerGuid { get; protected set; }
	public string Filename { get; set; }

	/// <summary>
	/// Set when the data changed since it was last written.
	/// </summary>
	public bool NeedSave { get; set; }

	/// <summary>
	/// Set when a save was asked for that is not written yet.
	/// </summary>
	public bool QueuedSave { get; protected set; }

	public FResourceBucket Resources { get; protected set; }
	public Dictionary<string, int> Inventory = new Dictionary<string, int> ();
	public Dictionary<string, int> ProtectedInventory = new Dictionary<string, int> ();
	public Dictionary<string, int> InventoryGains = new Dictionary<string, int> ();
	public Dictionary<string, FConsumableInfo> Consumables = new Dictionary<string, FConsumableInfo> ();
	public int InventoryUpgradesPurchased { get; set; }

	/// <summary>
	/// Each unlocked card by name: its XP and where it stands on a battleground.
	/// </summary>
	public Dictionary<string, FPlayerCard> CardsUnlocked = new Dictionary<string, FPlayerCard> ();
	public HashSet<string> NewCards = new HashSet<string> ();
	public int NumCardSlotsUnlocked { get; protected set; }
	public int AmbassadorSlotsUnlocked { get; protected set; }

	public Dictionary<string, FLevelInfo> LevelInfo = new Dictionary<string, FLevelInfo> ();
	public int CurrentStoryLevel { get; set; }
	public int CastleLevel { get; set; }

	public HashSet<string> CivsUnlocked = new HashSet<string> ();
	public HashSet<string> UpgradesUnlocked = new HashSet<string> ();
	public HashSet<string> UpgradesOwned = new HashSet<string> ();

	/// <summary>
	/// The civ the player last played, and the cards equipped for each level and civ ("Level.Civ").
	/// </summary>
	public string LastCivPlayed { get; set; }
	public Dictionary<string, List<string>> EquippedCards = new Dictionary<string, List<string>> ();

	/// <summary>
	/// The app store packs bought once and kept.
	/// </summary>
	public HashSet<string> NonConsumableIAPsPurchased = new HashSet<string> ();

	/// <summary>
	/// When each loyalty pack ("Daily", "Weekly", "Monthly") was first bought.
	/// </summary>
	public Dictionary<string, DateTime> LoyaltyTimers = new Dictionary<string, DateTime> ();

	/// <summary>
	/// Until when the player may not give again to a guild building's research, by level name, and
	/// to the guild's dock load, by recipe name.
	/// </summary>
	public Dictionary<string, DateTime> GuildDonationTimers = new Dictionary<string, DateTime> ();
	public Dictionary<string, DateTime> GuildDockLoadTimers = new Dictionary<string, DateTime> ();

	public Dictionary<string, bool> TutorialFlags = new Dictionary<string, bool> ();
	public Dictionary<string, int> UnopenedPacks = new Dictionary<string, int> ();
	public DateTime LastTributeCollectionTime { get; set; }
	public DateTime LastRewardedAdDate { get; set; }
	public int RewardedAdsWatched { get; set; }

	/// <summary>
	/// The DeltaDNA test group the server put the player in.
	/// </summary>
	public string DeltaDnaABTestGroup { get; protected set; }

	public int TipIndex { get; set; }
	/// <summary>
	/// The most seconds between two taps that make a double tap.
	/// </summary>
	public float DoubleTapTimeout { get; set; } = 0.3f;
	/// <summary>
	/// Whether the player won the last level played.
	/// </summary>
	public bool WonLastAttempt { get; set; }
	/// <summary>
	/// The raid waiting at the boat, which the map shows after a level; none here.
	/// </summary>
	public string BoatFVPLevel { get; set; }
	public DateTime LifeRegenTime { get; set; }
	public bool IsSeafarer { get; set; }

	public int Gold {
		get { return (int)Resources.GetAmount (FApp.ResourceManager.ResourceIDs.Gold); }
	}

	protected FPlayerData (string filename)
	{
		Filename = filename;
		Resources = new FResourceBucket ();
		NumCardSlotsUnlocked = 1;
		LifeRegenTime = DateTime.MinValue;
	}

	/// <summary>
	/// A new player: the starting resources and caps of the player variables, and the civs, cards
	/// and campaign levels that start unlocked.
	/// </summary>
	public static FPlayerData Create (string filename)
	{
		FPlayerData data = new FPlayerData (filename);
		data.PlayerGuid = Guid.NewGuid ();
		if (FApp.PlayerVariables.PlayerResources != null) {
			data.Resources = FApp.PlayerVariables.PlayerResources.DeepCopy ();
		}
		foreach (FCiv civ in FApp.CivManager.Civs) {
			if (civ.StartsUnlocked) {
				data.CivsUnlocked.Add (civ.Name);
			}
		}
		foreach (FCard card in FApp.CardManager.Cards.Values) {
			if (card.StartsUnlocked) {
				data.CardsUnlocked [card.Name] = new FPlayerCard () { XP = 1 };
			}
		}
		foreach (FRegion region in FApp.CampaignManager.Regions) {
			foreach (FCampaignLevel level in region.Levels) {
				if (level.StartsUnlocked) {
					data.GetLevelInfo (level.AlternateKey).State = FLevelInfo.LevelStates.Unlocked;
				}
			}
		}
		data.NeedSave = true;
		return data;
	}

	/// <summary>
	/// The player's data from the file, null when there is none or it does not read.
	/// </summary>
	public static FPlayerData Load (string filename)
	{
		FSaveFile file = new FSaveFile (filename, true, true, false, true);
		if (!file.Load ()) {
			return null;
		}
		XmlDocument doc = new XmlDocument ();
		try {
			doc.LoadXml (file.DataAsUTF8String);
		} catch (XmlException) {
			return null;
		}
		FPlayerData data = new FPlayerData (filename);
		data.LoadXml (doc.DocumentElement);
		return data;
	}

	protected void LoadXml (XmlElement root)
	{
		PlayerGuid = new Guid (root.GetAttrib ("Guid", Guid.NewGuid ().ToString ()));
		TipIndex = root.GetAttrib ("TipIndex", 0);
		CurrentStoryLevel = root.GetAttrib ("CurrentStoryLevel", 0);
		CastleLevel = root.GetAttrib ("CastleLevel", 0);
		NumCardSlotsUnlocked = root.GetAttrib ("NumCardSlotsUnlocked", 1);
		AmbassadorSlotsUnlocked = root.GetAttrib ("AmbassadorSlotsUnlocked", 0);
		InventoryUpgradesPurchased = root.GetAttrib ("InventoryUpgradesPurchased", 0);
		IsSeafarer = root.GetAttrib ("IsSeafearer", false);
		LifeRegenTime = XmlConvert.ToDateTime (root.GetAttrib ("LifeRegenTime", XmlConvert.ToString (DateTime.MinValue, XmlDateTimeSerializationMode.Utc)), XmlDateTimeSerializationMode.Utc);
		LastTributeCollectionTime = ReadTime (root, "LastTributeCollectionTime");
		LastRewardedAdDate = ReadTime (root, "LastRewardedAdDate");
		RewardedAdsWatched = root.GetAttrib ("RewardedAdsWatched", 0);
		DeltaDnaABTestGroup = root.GetAttrib ("DeltaDnaABTestGroup", (string)null);
		XmlElement resources = root.GetChild ("Resources");
		if (resources != null) {
			Resources = FResourceBucket.ParseXML (resources);
		}
		foreach (XmlNode node in root.ChildNodes) {
			XmlElement e = node as XmlElement;
			if (e == null) {
				continue;
			}
			string name = e.GetAttrib ("Name", string.Empty);
			switch (e.Name) {
			case "Card":
				CardsUnlocked [name] = new FPlayerCard () {
					XP = e.GetAttrib ("XP", 0),
					BattlegroundDeployment = e.GetAttrib ("BattlegroundDeployment", (string)null),
					BattlegroundX = e.GetAttrib ("BattlegroundX", 0f),
					BattlegroundZ = e.GetAttrib ("BattlegroundZ", 0f)
				};
				if (e.GetAttrib ("New", false)) {
					NewCards.Add (name);
				}
				break;
			case "Level":
				FLevelInfo info = FLevelInfo.Load (e);
				LevelInfo [info.Key] = info;
				break;
			case "Civ":
				CivsUnlocked.Add (name);
				break;
			case "IAP":
				NonConsumableIAPsPurchased.Add (name);
				break;
			case "Upgrade":
				UpgradesUnlocked.Add (name);
				if (e.GetAttrib ("Owned", false)) {
					UpgradesOwned.Add (name);
				}
				break;
			case "Item":
				Inventory [name] = e.GetAttrib ("Count", 0);
				ProtectedInventory [name] = e.GetAttrib ("Protected", 0);
				break;
			case "Timer":
				TimersOfKind (e.GetAttrib ("Kind", string.Empty)) [name] = ReadTime (e, "Time");
				break;
			case "Tutorial":
				TutorialFlags [name] = e.GetAttrib ("State", false);
				break;
			case "Pack":
				UnopenedPacks [name] = e.GetAttrib ("Count", 0);
				break;
			case "Consumable":
				FConsumableInfo consumable = new FConsumableInfo ();
				consumable.Load (e);
				Consumables [name] = consumable;
				break;
			}
		}
		FCustomizationManager.LoadPlayerData (root);
	}

	protected XmlElement ToXml ()
	{
		XmlElement root = FUtil.CreateXmlDoc ("PlayerData",
			"Guid", PlayerGuid,
			"TipIndex", TipIndex,
			"CurrentStoryLevel", CurrentStoryLevel,
			"CastleLevel", CastleLevel,
			"NumCardSlotsUnlocked", NumCardSlotsUnlocked,
			"AmbassadorSlotsUnlocked", AmbassadorSlotsUnlocked,
			"InventoryUpgradesPurchased", InventoryUpgradesPurchased,
			"IsSeafearer", IsSeafarer,
			"LifeRegenTime", XmlConvert.ToString (LifeRegenTime, XmlDateTimeSerializationMode.Utc),
			"LastTributeCollectionTime", XmlConvert.ToString (LastTributeCollectionTime, XmlDateTimeSerializationMode.Utc),
			"LastRewardedAdDate", XmlConvert.ToString (LastRewardedAdDate, XmlDateTimeSerializationMode.Utc),
			"RewardedAdsWatched", RewardedAdsWatched);
		if (DeltaDnaABTestGroup != null) {
			root.AddAttribute ("DeltaDnaABTestGroup", DeltaDnaABTestGroup);
		}
		XmlElement resources = root.AddChild ("Resources");
		for (int i = 0; i < FApp.ResourceManager.ResourceTypes.Count; i++) {
			string name = FApp.ResourceManager.ResourceTypes [i].Name;
			resources.AddAttribute (name, Resources.GetAmount (i));
			if (Resources.GetMaximum (i) >= 0f) {
				resources.AddAttribute (name + "Max", Resources.GetMaximum (i));
			}
		}
		foreach (KeyValuePair<string, FPlayerCard> card in CardsUnlocked) {
			XmlElement e = root.AddChild ("Card", null, new object[] { "Name", card.Key, "XP", card.Value.XP, "New", NewCards.Contains (card.Key), "BattlegroundX", card.Value.BattlegroundX, "BattlegroundZ", card.Value.BattlegroundZ });
			if (card.Value.BattlegroundDeployment != null) {
				e.AddAttribute ("BattlegroundDeployment", card.Value.BattlegroundDeployment);
			}
		}
		foreach (string kind in new string[] { "Loyalty", "GuildDonation", "GuildDockLoad" }) {
			foreach (KeyValuePair<string, DateTime> timer in TimersOfKind (kind)) {
				root.AddChild ("Timer", null, new object[] { "Kind", kind, "Name", timer.Key, "Time", XmlConvert.ToString (timer.Value, XmlDateTimeSerializationMode.Utc) });
			}
		}
		foreach (KeyValuePair<string, bool> flag in TutorialFlags) {
			root.AddChild ("Tutorial", null, new object[] { "Name", flag.Key, "State", flag.Value });
		}
		foreach (KeyValuePair<string, int> pack in UnopenedPacks) {
			root.AddChild ("Pack", null, new object[] { "Name", pack.Key, "Count", pack.Value });
		}
		foreach (FLevelInfo info in LevelInfo.Values) {
			info.Save (root);
		}
		foreach (string civ in CivsUnlocked) {
			root.AddChild ("Civ", null, new object[] { "Name", civ });
		}
		foreach (string pack in NonConsumableIAPsPurchased) {
			root.AddChild ("IAP", null, new object[] { "Name", pack });
		}
		foreach (string upgrade in UpgradesUnlocked) {
			root.AddChild ("Upgrade", null, new object[] { "Name", upgrade, "Owned", UpgradesOwned.Contains (upgrade) });
		}
		foreach (KeyValuePair<string, int> item in Inventory) {
			root.AddChild ("Item", null, new object[] { "Name", item.Key, "Count", item.Value, "Protected", ProtectedInventory.Get (item.Key) });
		}
		foreach (KeyValuePair<string, FConsumableInfo> consumable in Consumables) {
			consumable.Value.Save (root.AddChild ("Consumable", null, new object[] { "Name", consumable.Key }));
		}
		FCustomizationManager.SavePlayerData (root);
		return root;
	}

	/// <summary>
	/// Writes the data now when immediate is set, else queues it for FApp's next frame; saved is
	/// called once it is written.
	/// </summary>
	public void Save (bool immediate, Action saved = null)
	{
		if (saved != null) {
			mSavedCallbacks.Add (saved);
		}
		QueuedSave = true;
		if (immediate) {
			RealSave ();
		}
	}

	public void RealSave ()
	{
		RealSave (Filename, true);
	}

	/// <summary>
	/// Writes the data to the file, under the persistent data path unless the path is rooted; an
	/// unhashed copy, such as an export, leaves the save flags alone.
	/// </summary>
	public void RealSave (string filename, bool hashed)
	{
		new FSaveFile (filename, true, hashed, false, true).Save (ToXml ());
		if (!hashed) {
			return;
		}
		NeedSave = false;
		QueuedSave = false;
		List<Action> callbacks = new List<Action> (mSavedCallbacks);
		mSavedCallbacks.Clear ();
		foreach (Action saved in callbacks) {
			saved ();
		}
	}

	protected static DateTime ReadTime (XmlElement e, string name)
	{
		return XmlConvert.ToDateTime (e.GetAttrib (name, XmlConvert.ToString (DateTime.MinValue, XmlDateTimeSerializationMode.Utc)), XmlDateTimeSerializationMode.Utc);
	}

	protected Dictionary<string, DateTime> TimersOfKind (string kind)
	{
		switch (kind) {
		case "GuildDonation":
			return GuildDonationTimers;
		case "GuildDockLoad":
			return GuildDockLoadTimers;
		default:
			return LoyaltyTimers;
		}
	}

	#region Server

	public void SetDeltaDnaABTestGroup (string group)
	{
		DeltaDnaABTestGroup = group;
		NeedSave = true;
	}

	public void EarnResource (int id, int amount)
	{
		Resources.AdjustAmount (id, amount);
		NeedSave = true;
	}

	public void EarnResource (FResourceType type, int amount)
	{
		EarnResource (type.ID, amount);
	}

	/// <summary>
	/// Adds what a match, pack or purchase gave: resources, recipes to the inventory, and cards.
	/// </summary>
	public void ApplyMatchLoot (FMatchLootCollection loot)
	{
		foreach (KeyValuePair<string, int> resource in loot.resources) {
			Resources.AdjustAmount (resource.Key, resource.Value);
		}
		foreach (KeyValuePair<string, int> recipe in loot.recipes) {
			Inventory [recipe.Key] = Inventory.Get (recipe.Key) + recipe.Value;
		}
		foreach (KeyValuePair<FCard, int> card in loot.cards) {
			UnlockCard (card.Key.Name, card.Value, null);
		}
		NeedSave = true;
	}

	public void ModifyUnopenedPackCount (string packName, int delta)
	{
		UnopenedPacks [packName] = UnopenedPacks.Get (packName) + delta;
		NeedSave = true;
	}

	#endregion Server

	#region Cards

	public bool IsCardUnlocked (string name)
	{
		return name != null && CardsUnlocked.ContainsKey (name);
	}

	public FPlayerCard GetCard (string name)
	{
		return IsCardUnlocked (name) ? CardsUnlocked [name] : null;
	}

	public int GetCardXP (string name)
	{
		FPlayerCard card = GetCard (name);
		return card == null ? 0 : card.XP;
	}

	/// <summary>
	/// What the card costs to play at the level its XP has reached.
	/// </summary>
	public int GetCardCost (string name)
	{
		FCard card = FApp.CardManager.GetCard (name);
		if (card == null || card.NumLevels == 0) {
			return 0;
		}
		return card.GetCostForLevel (card.GetLevelForXP (GetCardXP (name)));
	}

	public void SetEquippedCards (string levelName, string civ, Dictionary<int, FCard> cards)
	{
		List<string> names = new List<string> ();
		foreach (KeyValuePair<int, FCard> slot in cards) {
			names.Add (slot.Value != null ? slot.Value.Name : string.Empty);
		}
		EquippedCards [levelName + "." + civ] = names;
		LastCivPlayed = civ;
	}

	/// <summary>
	/// Adds count to the card's XP, unlocking it, new, when it was locked; the consumable info, when
	/// given, is kept for the card.
	/// </summary>
	public void UnlockCard (string name, int count, FConsumableInfo consumable)
	{
		if (!IsCardUnlocked (name)) {
			NewCards.Add (name);
		}
		if (!IsCardUnlocked (name)) {
			CardsUnlocked [name] = new FPlayerCard ();
		}
		CardsUnlocked [name].XP += count;
		if (consumable != null) {
			Consumables [name] = consumable;
		}
		NeedSave = true;
	}

	/// <summary>
	/// The cards chosen to rally to the next raid.
	/// </summary>
	public HashSet<string> RallyingCards = new HashSet<string> ();

	/// <summary>
	/// Takes one of the recipe out of the inventory, or the vault, and saves; false when there is
	/// none to sell.
	/// </summary>
	public bool HandleSellRecipe (string recipeName, bool isProtected)
	{
		Dictionary<string, int> inventory = isProtected ? ProtectedInventory : Inventory;
		int count;
		if (!inventory.TryGetValue (recipeName, out count) || count <= 0) {
			return false;
		}
		inventory [recipeName] = count - 1;
		Save (false);
		return true;
	}

	public bool IsCardRallying (string name)
	{
		return RallyingCards.Contains (name);
	}

	/// <summary>
	/// The player outside a level, as the menus show the cards: with this data's card XP.
	/// </summary>
	public FPlayer HumanPlayer
	{
		get {
			if (mHumanPlayer == null) {
				mHumanPlayer = new FPlayerHuman ();
				mHumanPlayer.Initialize ();
			}
			return mHumanPlayer;
		}
	}

	protected FPlayer mHumanPlayer;

	public bool IsCardNew (string name)
	{
		return name != null && NewCards.Contains (name);
	}

	public void SetCardNew (string name, bool isNew)
	{
		if (isNew) {
			NewCards.Add (name);
		} else {
			NewCards.Remove (name);
		}
		NeedSave = true;
	}

	/// <summary>
	/// Unlocks one more card slot when exactly slotCountCheck are unlocked (any number when it is
	/// 0) and the default number is not reached.
	/// </summary>
	public bool UnlockCardSlot (int slotCountCheck)
	{
		if ((slotCountCheck > 0 && NumCardSlotsUnlocked != slotCountCheck) || NumCardSlotsUnlocked >= DefaultNumberOfCardSlots) {
			return false;
		}
		NumCardSlotsUnlocked++;
		NeedSave = true;
		return true;
	}

	public void UnlockAmbassadorSlot ()
	{
		AmbassadorSlotsUnlocked++;
		NeedSave = true;
	}

	#endregion Cards

	#region Levels

	/// <summary>
	/// The level's info, made when the player has none; asking for a change marks the data to
	/// save.
	/// </summary>
	public FLevelInfo GetLevelInfo (string key, bool forChange = true)
	{
		FLevelInfo info = LevelInfo.Get (key);
		if (info == null) {
			info = new FLevelInfo (key);
			LevelInfo [key] = info;
		}
		if (forChange) {
			NeedSave = true;
		}
		return info;
	}

	public int GetLevelWins (string key)
	{
		FLevelInfo info = LevelInfo.Get (key);
		return info == null ? 0 : info.Wins;
	}

	public bool IsLevelUnlocked (string key)
	{
		FLevelInfo info = LevelInfo.Get (key);
		return info != null && info.State != FLevelInfo.LevelStates.Locked;
	}

	/// <summary>
	/// Unlocks a locked level, writing the data at once when saveNow is set.
	/// </summary>
	public void UnlockLevel (string key, bool saveNow)
	{
		FLevelInfo info = GetLevelInfo (key);
		if (info.State == FLevelInfo.LevelStates.Locked) {
			info.State = FLevelInfo.LevelStates.Unlocked;
		}
		Save (saveNow);
	}

	public int GetCastleLevel ()
	{
		return CastleLevel;
	}

	#endregion Levels

	#region Civs and upgrades

	public bool HasPurchasedNonConsumableIAP (string name)
	{
		return NonConsumableIAPsPurchased.Contains (name);
	}

	public bool IsCivUnlocked (string name)
	{
		return name != null && CivsUnlocked.Contains (name);
	}

	public void UnlockCiv (string name)
	{
		CivsUnlocked.Add (name);
		NeedSave = true;
	}

	public void UnlockUpgrade (string name)
	{
		UpgradesUnlocked.Add (name);
		NeedSave = true;
	}

	public void OwnUpgrade (string name)
	{
		UpgradesUnlocked.Add (name);
		UpgradesOwned.Add (name);
		NeedSave = true;
	}

	public bool IsUpgradeOwned (string name)
	{
		return UpgradesOwned.Contains (name);
	}

	public int GetUpgradesOwnedCount ()
	{
		return UpgradesOwned.Count;
	}

	#endregion Civs and upgrades
}
