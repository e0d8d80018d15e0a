using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One side in a level: whether it is the human player, its team and civ, its resources and the
/// loot it has won, the cards it plays with, the XP of its cards, the card levels already applied
/// to it and what their effects add.
/// </summary>
public class FPlayer
{
	public enum Types
	{
		Human,
		AI,
		World
	}

	/// <summary>
	/// How many cards a player takes into a level.
	/// </summary>
	public static readonly int cDefaultNumCards = FPlayerData.DefaultNumberOfCardSlots;

	public Types Type { get; set; }

	public bool IsHuman {
		get { return Type == Types.Human; }
	}

	/// <summary>
	/// The XP of each card the player plays with, by card name.
	/// </summary>
	public Dictionary<string, int> CardXP = new Dictionary<string, int> ();

	/// <summary>
	/// What upgrade effects add to the stats of item types, by "Target.Stat".
	/// </summary>
	public Dictionary<string, float> Modifiers = new Dictionary<string, float> ();

	public HashSet<FCardLevel> AppliedCardLevels = new HashSet<FCardLevel> ();

	/// <summary>
	/// The index of the player in its level.
	/// </summary>
	public int ID { get; set; }

	/// <summary>
	/// Players of one team are allies; the world player is neutral to all.
	/// </summary>
	public int Team { get; set; }
	public Color Color { get; set; }
	public FCiv Civ { get; set; }
	/// <summary>
	/// The age of its civ that the player has reached, from 0.
	/// </summary>
	public int Age { get; set; }
	/// <summary>
	/// The squad at which the player's heroes first come into the level, when it has one.
	/// </summary>
	public FSquad InitialSpawnPointSquad { get; set; }
	/// <summary>
	/// The player's heroes that wait to come back, each shown on the badge of its SpawnOrder.
	/// </summary>
	public List<FHeroRespawn> HeroRespawns = new List<FHeroRespawn> ();
	public FResourceBucket Resources { get; protected set; }

	/// <summary>
	/// The cards the player's squads have gathered and collected in the level.
	/// </summary>
	public List<FCard> Loot = new List<FCard> ();

	/// <summary>
	/// The cards the player plays with, by slot.
	/// </summary>
	protected Dictionary<int, FCard> mEquippedCards = new Dictionary<int, FCard> ();
	public Dictionary<int, FCard> EquippedCards {
		get { return mEquippedCards; }
	}

	/// <summary>
	/// The last squad of the player that was hurt, and by whom.
	/// </summary>
	public FSquad LastDamagedSquad { get; protected set; }
	public FSquad LastAttackingSquad { get; protected set; }

	/// <summary>
	/// The researches open to the player.
	/// </summary>
	public List<FResearch> Researches = new List<FResearch> ();

	public FHeroRespawn GetHeroRespawnByBadgeID (int badgeID)
	{
		return HeroRespawns.Find (respawn => respawn.SpawnOrder == badgeID);
	}

	public FResearch GetResearch (string name)
	{
		return Researches.Find (r => r.Name == name);
	}

	/// <summary>
	/// The first research that needs the given one.
	/// </summary>
	public FResearch FindChildResearch (FResearch parent)
	{
		return Researches.Find (r => r.Prereq == parent.Name);
	}

	/// <summary>
	/// True while a squad of the player trains the research; time is what is left of it.
	/// </summary>
	public bool IsResearching (FResearch research, out float time)
	{
		time = 0f;
		if (FApp.World == null) {
			return false;
		}
		foreach (FSquad squad in FApp.World.GetPlayerSquads (this)) {
			foreach (FSquadAction action in squad.AI.Actions) {
				FSquadActionTrain train = action as FSquadActionTrain;
				if (train != null && train.ResearchType == research) {
					time = train.RemainingTime;
					return true;
				}
			}
		}
		return false;
	}

	public virtual void Initialize ()
	{
		Resources = new FResourceBucket ();
	}

	public virtual void Update (float deltaTime)
	{
	}

	public bool IsAlly (int playerID)
	{
		FPlayer other = FApp.World.GetPlayer (playerID);
		return other != null && (other == this || (other.Team == Team && Type != Types.World && other.Type != Types.World));
	}

	public bool IsNeutral (int playerID)
	{
		FPlayer other = FApp.World.GetPlayer (playerID);
		return other != null && other != this && (other.Type == Types.World || Type == Types.World);
	}

	public bool IsEnemy (int playerID)
	{
		FPlayer other = FApp.World.GetPlayer (playerID);
		return other != null && !IsAlly (playerID) && !IsNeutral (playerID);
	}

	/// <summary>
	/// The player's version of the item type; the player has none of its own, so it is the default one.
	/// </summary>
	public FItemType GetItemType (string name, bool useDefault)
	{
		return FApp.ItemTypeManager.GetDefaultType (name);
	}

	public bool CanPayResourceAmount (FResourceBucket cost)
	{
		return cost == null || Resources.CanPayAmount (cost);
	}

	public bool PayResourceAmount (FResourceBucket cost)
	{
		if (!CanPayResourceAmount (cost)) {
			return false;
		}
		return cost == null || Resources.PayAmount (cost);
	}

	/// <summary>
	/// A squad of the player was hurt; respondedTo tells whether it fights back.
	/// </summary>
	public virtual void NotifyDamageTaken (FSquad squad, FSquad attackingSquad, bool respondedTo)
	{
		LastDamagedSquad = squad;
		LastAttackingSquad = attackingSquad;
	}

	/// <summary>
	/// Rolls the loot table into the player's loot; the human player sees each card fly off from
	/// where it was won.
	/// </summary>
	public void AddLoot (string lootTable, Vector3 position)
	{
		FLootTable table = FApp.LootTableManager.GetLootTable (lootTable);
		if (table == null) {
			return;
		}
		List<FCard> cards = new List<FCard> ();
		table.Evaluate (new FLootContext (this), cards, FApp.World.Random);
		Loot.AddRange (cards);
		if (IsHuman) {
			foreach (FCard card in cards) {
				FApp.World.AddFlyoffString (position, "+1 " + card.VisibleName, Color.white, card.Portrait);
			}
		}
	}

	#region Cards

	/// <summary>
	/// Equips the first cards of the civ, in a random order when a random sequence is given, one
	/// to a slot, and applies them when asked.
	/// </summary>
	public virtual void ChooseCards (FCampaignLevel level, bool apply = true, FRandom random = null)
	{
		mEquippedCards.Clear ();
		if (Civ == null || Civ.ValidCards == null) {
			return;
		}
		List<FCard> cards = new List<FCard> (Civ.ValidCards);
		for (int i = 0; i < FPlayerData.DefaultNumberOfCardSlots && cards.Count > 0; i++) {
			int pick = random != null ? random.RangeIntExclusive (0, cards.Count) : 0;
			mEquippedCards [i] = cards [pick];
			cards.RemoveAt (pick);
		}
		if (apply) {
			ApplyEquippedCards ();
		}
	}

	public virtual void ApplyEquippedCards ()
	{
		foreach (FCard card in mEquippedCards.Values) {
			if (card != null) {
				card.Apply (this);
			}
		}
	}

	/// <summary>
	/// What the card costs to play at the level the player has it.
	/// </summary>
	public virtual int GetCardCost (string cardName)
	{
		FCard card = FApp.CardManager.GetCard (cardName);
		if (card == null || card.NumLevels == 0) {
			return 0;
		}
		return card.GetCostForLevel (card.GetLevelForXP (GetCardXP (cardName)));
	}

	#endregion

	public virtual int GetCardXP (string cardName)
	{
		return CardXP.Get (cardName);
	}

	/// <summary>
	/// Each copy of a card that a player collects adds one to its XP, so the count is the XP.
	/// </summary>
	public virtual int GetCardCount (string cardName)
	{
		return GetCardXP (cardName);
	}
}
