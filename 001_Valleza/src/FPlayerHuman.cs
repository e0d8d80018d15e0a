/// <summary>
/// Human-controlled player. Equipped cards, card XP and card costs come from and go back to the
/// saved player data.
/// </summary>
public class FPlayerHuman : FPlayer
{
	public FPlayerHuman()
	{
	}

	#region Initialization

	public override void Initialize()
	{
		// Type is set before base.Initialize so the base setup already sees the human type.
		Type = FPlayer.Types.Human;
		base.Initialize();
	}

	#endregion Initialization

	#region Update

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);
	}

	#endregion Update

	#region Card Stuff

	public override void ChooseCards (FCampaignLevel level, bool apply = true, FRandom random = null)
	{
		base.ChooseCards (level);

		// Every default slot is reset to empty before required cards are placed, so no card from
		// an earlier level stays equipped.
		mEquippedCards.Clear();
		for (int i=0; i<FPlayerData.DefaultNumberOfCardSlots; i++) {
			mEquippedCards[i] = null;
		}

		if (level.RequiredHumanCards.Count > 0) {
			// A list of required heroes has been defined for our human player.
			// Try and find those cards they already own.
			// The list of required cards will always fill up heroes starting at the first slot.
			int numSets = level.RequiredHumanCards.Count;
			// Required cards beyond the unlocked slot count are dropped. With 4 required and 2
			// unlocked, only slots 0 and 1 are filled.
			if (numSets > FApp.PlayerData.NumCardSlotsUnlocked)
				numSets = FApp.PlayerData.NumCardSlotsUnlocked;

			for (int i=0; i<numSets; i++) {
				FCard card = FApp.CardManager.GetCard(level.RequiredHumanCards[i]);
				// A missing or not-yet-unlocked card leaves its slot empty. Later cards keep their
				// own slot index and do not shift down.
				if (card == null)
					continue;
				if (!FApp.PlayerData.IsCardUnlocked(level.RequiredHumanCards[i]))
					continue;

				// We're good to go, we have the right hero, add to our inventory.
				mEquippedCards[i] = card;
			}
		}
	}

	public override void ApplyEquippedCards()
	{
		base.ApplyEquippedCards();

		// The last civ played takes priority over this player's civ. Nothing is saved when there
		// is no world or its name is invalid.
		string civ = Civ.Name;
		if (FUtil.Valid(FApp.PlayerData.LastCivPlayed))
			civ = FApp.PlayerData.LastCivPlayed;
		if (FApp.World != null && FUtil.Valid(FApp.World.Name))
			FApp.PlayerData.SetEquippedCards(FApp.World.Name, civ, mEquippedCards);
	}

	#endregion Card Stuff

	public override int GetCardXP (string cardName)
	{
		return FApp.PlayerData.GetCardXP(cardName);
	}

	public override int GetCardCost (string cardName)
	{
		return FApp.PlayerData.GetCardCost(cardName);
	}
}
