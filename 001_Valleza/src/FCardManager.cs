using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Loads and stores all card definitions for the entire game. Includes associated data
/// such as the progression that defines at what point in their leveling a new civ,
/// ability, or item is unlocked.
/// </summary>
public class FCardManager
{
	protected Dictionary<string,FCard> mCards = new Dictionary<string,FCard>();
	public List<FCardLevel> DefaultCardLevels = new List<FCardLevel>();
	
	/// <summary>
	/// Shared by every card manager instance, and overwritten by whichever DefaultData element is
	/// loaded last.
	/// </summary>
	public static int DefaultManaCost = 1;
	
	/// <summary>
	/// Read-only access to the list of all card definitions.
	/// </summary>
	public Dictionary<string,FCard> Cards
	{
		get { return mCards; }
	}
	
	/// <summary>
	/// Create a fully initialized card manager class from the asset library based on an
	/// xml file.
	/// </summary>
	/// <param name="filename">Asset library xml file to read from.</param>
	/// <returns>Loaded card manager class.</returns>
	public static FCardManager CreateFromXmlFile(string filename)
	{
		FCardManager manager = new FCardManager();
		
		XmlElement root = FUtil.LoadXmlAsset(filename);
		if(root == null)
			return null;
		
		if(!manager.LoadXml(root))
			return null;
		
		return manager;
	}
	
	/// <summary>
	/// Populate the card manager from an xml element. This can come either from a library
	/// xml or client game xml file.
	/// </summary>
	/// <param name="root">Xml element to initialize from.</param>
	/// <returns>Whether the load was successful.</returns>
	public bool LoadXml(XmlElement root)
	{
		foreach(XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element)
				continue;
			
			if(node.Name == "Card")
			{
				FCard card = new FCard();
				if(card.LoadXml(this, node as XmlElement))
				{
					// Dictionary.Add throws on a repeated card name, so two Card elements with the
					// same name abort the whole load.
					mCards.Add(card.Name, card);
				}
			}
			else if(node.Name == "DefaultData")
			{
				XmlElement element = node as XmlElement;
				// Attributes here overwrite earlier values, so a DefaultData element after the
				// cards still changes the shared defaults.
				if(element != null)
					this.ReadDefaultData(element);
			}
		}
		
		// Always true: cards that fail to load are skipped rather than failing the manager.
		return true;
	}
	
	/// <summary>
	/// Go through an xml node to set up all of the global parameters in the card manager
	/// that dictate how cards work.
	/// </summary>
	/// <param name="root">Xml node to read parameters from.</param>
	protected void ReadDefaultData(XmlElement root)
	{
		// The current static value is the fallback, so a missing attribute keeps whatever an
		// earlier load set.
		DefaultManaCost = root.GetAttrib("DefaultManaCost", DefaultManaCost);
		
		foreach(XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element)
				continue;
			
			if(node.Name == "Levels") FCard.LoadCardLevels(this, node as XmlElement, DefaultCardLevels);
		}
	}
	
	/// <summary>
	/// Retrieves a card by name from the card manager, if it's been loaded.
	/// </summary>
	/// <param name="name">Name of card to retrieve.</param>
	/// <returns>Card definition if found, null otherwise.</returns>
	public FCard GetCard(string name)
	{
		if(name == null) return null;
		
		FCard card;
		if(!mCards.TryGetValue(name, out card))
			return null;
		
		return card;
	}
	
	/// <summary>
	/// Find the card in the card manager with a given unitType as the ItemType name. This works
	/// on the key for card libraries being the unitType as intended.
	/// </summary>
	/// <param name="unitName">The key for the card database.</param>
	/// <returns>The FCard childe associated with the unitName key.</returns>
	public FCard FindCard(string unitName)
	{
		if (!FUtil.Valid(unitName)) {
			return null;
		}
		// Linear scan over every card; the first card whose item type matches wins when several
		// share one.
		foreach (var card in this.Cards) {
			if (card.Value != null && card.Value.ItemType != null && card.Value.ItemType.Name == unitName) {
				return card.Value;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns null for an invalid name or an unknown abstract type, but an empty list when types
	/// exist and no card matches. An unknown civ name leaves the civ filter off.
	/// </summary>
	public List<FCard> GetCardsOfItemType(string itemTypeName, string civName = null)
	{
		if (!FUtil.Valid(itemTypeName)) {
			return null;
		}
		List<FItemType> itemTypes = FApp.ItemTypeManager.GetItemTypesWithAbstractType(itemTypeName);
		if ( itemTypes == null || itemTypes.Count <= 0) {
			return null;
		}
		FCiv civ = null;
		if (FUtil.Valid(civName)) {
			civ = FApp.CivManager.GetCiv(civName);
		}
		List<FCard> retCards = new List<FCard>();
		foreach( var card in this.Cards) {
			FCard c = card.Value;
			if (c != null && c.ItemType != null)
			{
				// A civ with no card list accepts every card, so the filter only narrows when the
				// civ lists cards.
				if (civ != null && civ.IsValidCard(card.Value.Name) == false) {
					continue;
				}
				if (itemTypes.Contains(c.ItemType)) {
					retCards.Add(c);
				}
			}
		 }
		return retCards;
		
	}
	
	/// <summary>
	/// Retrieve a random card by card type.
	/// </summary>
	/// <param name="civ">Civ the card must be valid for. Null for all civs.</param>
	/// <param name="rarity">Rarity of card to retrieve.</param>
	/// <returns>A card of a the specified type, if found.</returns>
	public FCard GetRandomCard(FCiv civ, FCard.RarityTypes rarity = FCard.RarityTypes.Any)
	{
		List<FCard> cards = new List<FCard>();
		
		foreach(KeyValuePair<string,FCard> pair in mCards)
		{
			if(civ != null && civ.IsValidCard(pair.Value) == false)
				continue;
			
			if(rarity == FCard.RarityTypes.Any)
			{
				cards.Add(pair.Value);
			}
			else if(rarity == pair.Value.Rarity)
			{
				cards.Add(pair.Value);
			}
		}
		
		if(cards.Count > 0)
		{
			// Upper bound is exclusive, so with 3 candidates the index is 0, 1 or 2.
			int index = FRandom.Generic.RangeIntExclusive(0, cards.Count);
			return cards[index];
		}
		
		return null;
	}
	
	public void PrintCardLevels(string title, Dictionary<string,int> cardLevels)
	{
		string message = title+"\n";
		message += "-------------------------\n";
		if(cardLevels == null)
		{
			message += "no card levels defined\n";
		}
		else
		{
			FCard card;
			int cardLevel;
			
			foreach(KeyValuePair<string,int> pair in cardLevels)
			{
				card = FApp.CardManager.GetCard(pair.Key);
				// Throws if a key names a card that is not loaded, since GetCard returns null for
				// it.
				cardLevel = card.GetLevelForXP(pair.Value);
				
				message += "   '" + pair.Key+"'  xp = "+pair.Value+"  level = "+cardLevel.ToString()+"\n";
			}
		}
	}
	
	/// <summary>
	/// Check whether any cards are new to the player. Used to decide whether
	/// to pulse the card button.
	/// </summary>
	/// <returns>Whether any cards are new.</returns>
	public bool AnyNewCards()
	{
		foreach(KeyValuePair<string, FCard> pair in mCards)
		{
			// A card counts only when it is both unlocked and new, so locked new cards never pulse
			// the button.
			if(FApp.PlayerData.IsCardUnlocked(pair.Key) && FApp.PlayerData.IsCardNew(pair.Key))
				return true;
		}

		return false;
	}

	/// <summary>
	/// Roll a list of cards using the loot table specified.
	/// </summary>
	/// <param name="loot">The loot table to use to determine which cards to roll.</param>
	public List<FCard> RollCards(FPlayer player, FPlayerData playerData, FLootTable loot, FRandom random = null)
	{
		if(loot == null)
			return null;
		
		List<FCard> cards = new List<FCard>();
		List<FCard> cardList = new List<FCard>();

		// Dereferenced below for IsHuman, so player must not be null once the loot yields any
		// card.
		FLootContext lootContext = new FLootContext() { Player = player };

		if (FApp.World != null) 
		{
			lootContext.Triggers = FApp.World.Triggers;
			// A caller-supplied generator takes priority over the world's, and the generic one is
			// the last fallback.
			if (random == null)
				random = FApp.World.Random;
		}

		if (random == null)
			random = FRandom.Generic;

		loot.Evaluate(lootContext, cards, random);
		
		int index = 0;
		
		// Collapses repeats into one entry: a roll of A, B, A gives A unlocked with count 2, then
		// B with count 1, in first-seen order.
		while(cards.Count > 0)
		{
			if(cards[0] == null)
			{
				cards.RemoveAt(0);
				continue;
			}
			
			int numDups = 1;
			
			// find out if this card is a duplicate
			for(int i = 1; i < cards.Count; i++)
			{
				if(cards[i] == cards[0])
				{
					numDups ++;
					cards.RemoveAt(i);
					// Step back so the element shifted into slot i is checked too.
					i--;
				}
			}
			
			// Only human players record unlocks; other players still get the card in the returned
			// list.
			if(player.IsHuman )
			{
				cards[0].Unlock(player, playerData, numDups);
			}
			
			cardList.Add(cards[0]);
			cards.RemoveAt(0);
			// Never read after the loop.
			index++;
		}
		
		return cardList;
		
	}
}
