using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Specifies a factional grouping of cards, which can be shown in a menu to the player
/// so that he or she can play as a different representative of the game world.
/// </summary>
public class FCiv
{
	// properties
	//////////////////////
	

	/// <summary>
	/// ID of the civ in the civ manager list.
	/// </summary>
	public int ID { get; set; }

	/// <summary>
    /// Loc key for the civ name.
    /// </summary>
	public string Name { get; set; }

	/// <summary>
    /// Filename of the banner to show for this civ.
    /// </summary>
	public string HitpointBanner { get; set; }

	/// <summary>
	/// Whether the civ is selectable by a human player.
	/// </summary>
	public bool HumanPlayable { get; set; }

	/// <summary>
	/// Defaults to "Cache" when the attribute is missing.
	/// </summary>
	public string CacheType{ get; set; }
	
	/// <summary>
	/// The initial population cap before any pop cap are researched.
	/// </summary>
	public int InitialPopCap{ get; set; }

	/// <summary>
	/// The message that is displayed when a player hits their pop cap.
	/// </summary>
	public string HitPopCapMessage{ get; set; }
	
	/// <summary>
	/// Whether the civ is initially unlocked or requires unlock cards.
	/// </summary>
	public bool StartsUnlocked{ get; set; }

	/// <summary>
	/// The cards that are valid in this civ
	/// </summary>
	protected List<FCard> mValidCards;
	public List<FCard> ValidCards
	{
		get { return mValidCards; }
	}

	/// <summary>
	/// The dictionary of valid items for this civ keyed on item type name.
	/// </summary>
	protected Dictionary<string,FItemType> mValidItems;

	/// <summary>
	/// The list of ages for the civ.
	/// </summary>
	protected List<FCivAge> mAges;
	public List<FCivAge> Ages
	{
		get { return mAges; }
	}

	/// <summary>
	/// The dictionary of valid cards for this civ keyed on card name.
	/// </summary>
	protected Dictionary<string, FCard> mValidCardDictionary;

	/// <summary>
	/// Default constructor to set up some containers and dictionaries.
	/// </summary>
	public FCiv()
	{
		mValidResources = new List<FResourceType>();
		mValidItems = new Dictionary<string, FItemType>();
		mValidCards = new List<FCard>();
		mValidCardDictionary = new Dictionary<string, FCard>();
		mAges = new List<FCivAge>();
	}

	/// <summary>
	/// Method to load the civ definition based on an xml element.
	/// </summary>
	/// <param name="root">Xml element to load the definition from.</param>
	/// <returns>Whether the load was successful.</returns>
	public bool LoadXml(XmlElement root)
	{
		Name = root.GetAttrib("Name", string.Empty);
		if(!FUtil.Valid(Name))
			return false;
			
		VisibleName = FLoc.GetString("Civ."+Name+".VisibleName");

		HitpointBanner = root.GetAttrib("HitpointBanner",string.Empty);
		// A banner name without ".png" gets the extension added, so "Flag" becomes "Flag.png".
		if(FUtil.Valid(HitpointBanner) && !HitpointBanner.Contains(".png"))
			HitpointBanner += ".png";

		HumanPlayable = root.GetAttrib("HumanPlayable", false);

		CacheType = root.GetAttrib("CacheType", "Cache");
		InitialPopCap = root.GetAttrib("InitialPopCap", 0);
		HitPopCapMessage = root.GetAttrib("HitPopCapMessage", string.Empty);
		StartsUnlocked = root.GetAttrib("StartsUnlocked", false);
		
		foreach(XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element)
				continue;
			
			XmlElement child = node as XmlElement;
			if(node.Name == "Item")
			{
				string itemName = child.GetAttrib("Name",string.Empty);
				if(FUtil.Valid(itemName))
				{
					// Unknown item names are dropped silently.
					FItemType item = FApp.ItemTypeManager.GetDefaultType(itemName);
					if(item != null)
					{
						// A repeated item name throws here and aborts the civ load.
						mValidItems.Add(itemName, item);
					}
				}
			}
			else if(node.Name == "Age")
			{
				// The ID is the current age count, so skipped ages leave no gaps.
				FCivAge age = new FCivAge(this.mAges.Count);
				if(age.LoadXml(node as XmlElement, this))
				{
					this.mAges.Add(age);
				}
			}
			else if(node.Name == "Card")
			{
				string cardName = child.GetAttrib("Name", string.Empty);
				if(!FUtil.Valid(cardName))
					continue;
				
				// find the card class for this card
				FCard card = FApp.CardManager.GetCard(cardName);
				// valid card will have a card class
				if(card != null)
				{
					mValidCards.Add(card);
					// A repeated card name throws here after the list entry is already added.
					mValidCardDictionary.Add(cardName, card);
				}
			}
			else if(node.Name == "Resource")
			{
				string resourceName = child.GetAttrib("Name", string.Empty);
				if(!FUtil.Valid(resourceName))
					continue;
				
				// find the resource class for this resource
				FResourceType resourceType = FApp.ResourceManager.GetType(resourceName);
				// valid resource will have a resource type class
				if(resourceType != null)
				{
					mValidResources.Add(resourceType);
				}
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Check whether a given item is valid for this civ.
	/// </summary>
	/// <param name="itemName">Name of the item (also a loc key).</param>
	public bool IsValidItem(string itemName )
	{
		// An empty item list means the civ allows every item, including a null name.
		if(mValidItems.Count <= 0)
			return true;
		
		if(itemName == null)
			return false;
		
		FItemType it;
		
		return mValidItems.TryGetValue(itemName, out it);
	}
	
	/// <summary>
	/// Check whether a given item is valid by ID.
	/// </summary>
	/// <param name="itID">Item ID to check.</param>
	/// <returns>Whether the item is valid for this civ.</returns>
	public bool IsValidItem(int itID)
	{
		if(mValidItems.Count <= 0)
			return true;

		// Linear scan by ID over the valid items.
		foreach(KeyValuePair<string, FItemType> pair in mValidItems)
		{
			FItemType it= pair.Value;
			if(itID == it.ID)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Check whether a given item type is valid in this civ.
	/// </summary>
	/// <param name="it">Item type to check.</param>
	/// <returns>Whether the item is valid.</returns>
	public bool IsValidItem(FItemType it)
	{
		if(it == null)
			return false;
		
		return IsValidItem(it.ID);
	}

	/// <summary>
	/// Check whether a given card is valid for this civ.
	/// </summary>
	/// <param name="n">Name of the card.</param>
	public bool IsValidCard(string n )
	{
		// An empty card list means every card is valid, even a null name.
		if(mValidCardDictionary.Count <= 0)
			return true;
		
		if(n == null)
			return false;

		FCard card;
		
		return mValidCardDictionary.TryGetValue(n, out card);
	}
	
	/// <summary>
	/// Check whether a given card is valid for this civ.
	/// </summary>
	/// <param name="c">The card to check.</param>
	public bool IsValidCard(FCard c )
	{
		if(c == null)
			return false;
		
		return IsValidCard(c.Name);
	}

	/// <summary>
	/// Get an age definition by index.
	/// </summary>
	/// <param name="index">Age index to retrieve.</param>
	/// <returns>FCivAge definition.</returns>
	public FCivAge GetAge(int index)
	{
		if(index < 0 || index >= mAges.Count)
			return null;
		
		return mAges[index];
	}

	public string VisibleName
	{
		get;
		set;
	}
	
	protected List<FResourceType> mValidResources;
	public List<FResourceType> ValidResources
	{
		get { return mValidResources; }
	}
	
	public bool IsValidResource(string n)
	{
		// Unlike items and cards, an empty resource list allows no resource.
		for(int i = 0 ; i < mValidResources.Count ; i++)
		{
			if(mValidResources[i].Name == n)
				return true;
		}
		return false;
	}

	public bool IsUnlocked()
	{
		return FApp.PlayerData.IsCivUnlocked(this.Name);
	}

	public void Unlock()
	{
		FApp.PlayerData.UnlockCiv(this.Name);
	}
}
