/*
 * Builds a horizontal row of card displays on a sliced background: one ambassador card followed by
 * FPlayer.cDefaultNumCards equipped-card slots. Init stores the click callbacks and player,
 * creates the background once and then calls RefreshCards, which discards and rebuilds every
 * display from the player's EquippedCards. FindEmptySlot, FindCardSlot and GetSlotDisplay read the
 * slot list that RefreshCards fills, so they assume it has run for a player with equipped cards.
 */
using UnityEngine;
using System.Collections.Generic;
using Valleza.Server;

public class FCardSelection : FNode
{
	
	protected FSlicedSprite mBackground;
	
	protected List<FCardDisplay>	mEquippedCards;
	
	private FCardDisplay mAmbassadorCard;
	
	public FPlayer Player
	{
		get { return mPlayer; }
		set { mPlayer = value; }
	}
	
	public void Init( FCardDisplay.CardClickedFunc cardClickedFunc, FCardDisplay.CardClickedFunc cardDoubleClickedFunc, FPlayer player, Vector2 size)
	{
		mCardClickedFunc = cardClickedFunc;
		mCardDoubleClickedFunc = cardDoubleClickedFunc;
		mPlayer = player;
		
		if(mBackground == null)
			mBackground = new FSlicedSprite("CardTitleBG", "VectorBox03.png");
		
		mBackground.AddSimpleConstraintX(size.x,null, FNode.Sides.kCenter,FNode.Sides.kCenter, 0, FNode.ScaleControls.kScaleParent);
		mBackground.AddSimpleConstraintY(size.y,null, FNode.Sides.kMiddle, FNode.Sides.kMiddle, 0, FNode.ScaleControls.kScaleParent);
	
		AddChild(mBackground);
		
		this.RefreshCards();
	}
	
	protected FCardDisplay.CardClickedFunc mCardClickedFunc;
	protected FCardDisplay.CardClickedFunc mCardDoubleClickedFunc;
	protected FPlayer mPlayer;
	
	public void RefreshCards()
	{
		if(mPlayer != null && mPlayer.EquippedCards != null)
		{
			int i;
			
			// Old slot displays are detached before the list is cleared, so repeated refreshes do
			// not stack displays on the background.
			if(mEquippedCards == null) {
				mEquippedCards = new List<FCardDisplay>();
			}
			else {
				for(i = 0; i < mEquippedCards.Count; i++)
					mEquippedCards[i].RemoveFromContainer();
				mEquippedCards.Clear();
			}
			
			// Displays are spaced 2 units wider than a card. panelX ends at -(N/2)*width, which
			// centers the N+1 displays on the background: with N = 4 and width 100 the centers are
			// -200 (ambassador), -100, 0, 100 and 200.
			float width = FCardDisplay.cDisplaySize.x + 2;
			float panelX = -(FPlayer.cDefaultNumCards * 0.5f) * width + width * 0.5f;
			bool showLevel = mPlayer.IsHuman;
			float yOffset = 20;
			panelX -= width * 0.5f;			
			FCard card = null;
			bool locked = false;
			// Only a human player shows the ambassador card currently offered by the server;
			// otherwise the ambassador display gets no card.
			if (mPlayer.IsHuman &&
			    (
			       FUtil.Valid(FServer.Ambassador.CurrentOfferedCardName) ))
			{
				card = FApp.CardManager.GetCard(FServer.Ambassador.CurrentOfferedCardName);
			}
			
			if(mAmbassadorCard != null)
				mAmbassadorCard.RemoveFromContainer();
			FCardDisplay ambassadorCard = new FCardDisplay(mPlayer,false,true);
			mAmbassadorCard = ambassadorCard;
			FCardDisplay.CardClickedFunc ambassadorClickFun = null;
			if (mPlayer.IsHuman)
			{
				ambassadorClickFun = AmbassadorCardTapped;
			}
			// Index -1 keeps the ambassador card outside the slot numbering; it never shows a
			// level and is tappable only for a human player.
			ambassadorCard.Init(ambassadorClickFun,null,-1, card, locked, false);
			ambassadorCard.AddSimpleConstraintX(FCardDisplay.cDisplaySize.x,null, FNode.Sides.kCenter,FNode.Sides.kCenter, panelX, FNode.ScaleControls.kScaleParent);
			ambassadorCard.AddSimpleConstraintY(FCardDisplay.cDisplaySize.y, null, FNode.Sides.kMiddle, FNode.Sides.kMiddle, -yOffset, FNode.ScaleControls.kScaleParent);
			this.mBackground.AddChild(ambassadorCard);
			panelX += width;
			
			ambassadorCard.SetCard(card, mPlayer);
			for(i = 0; i < FPlayer.cDefaultNumCards; i++)
			{
				card = null;
				locked = false;

				if(mPlayer.EquippedCards.ContainsKey(i))
				{
					card = mPlayer.EquippedCards[i];
				}
				
				// For a human player, slots at or beyond NumCardSlotsUnlocked are locked and drawn
				// grey; an AI player's slots are never locked.
				if(mPlayer.IsHuman && i >= FApp.PlayerData.NumCardSlotsUnlocked)
				{
					locked = true;
				}
				
				FCardDisplay display = new FCardDisplay(mPlayer,false,false);
				display.Init(mCardClickedFunc,mCardDoubleClickedFunc,i, card, locked,showLevel);
				display.AddSimpleConstraintX(FCardDisplay.cDisplaySize.x,null, FNode.Sides.kCenter,FNode.Sides.kCenter, panelX, FNode.ScaleControls.kScaleParent);
				display.AddSimpleConstraintY(FCardDisplay.cDisplaySize.y, null, FNode.Sides.kMiddle, FNode.Sides.kMiddle, -yOffset, FNode.ScaleControls.kScaleParent);
				
				mBackground.AddChild(display);
				
				panelX += width;

				display.SetCard(card, mPlayer);
				
				if(locked)
				{
					display.Color = Color.grey;
				}
				mEquippedCards.Add(display);
			}
		}
		
		ResizeChildren();
	}
	
	public bool FindEmptySlot(out int slot)
	{
		bool found = false;
		slot = -1;
		
		// Only unlocked slots are scanned, in order, so the lowest empty slot wins.
		for(int i = 0; i < mEquippedCards.Count && i < FApp.PlayerData.NumCardSlotsUnlocked; i ++)
		{
			if(mEquippedCards[i].Card == null)
			{
				slot = i;
				found = true;
				break;
			}
		}
		
		return found;
	}
	
	public bool FindCardSlot(FCardDisplay card, out int slot)
	{
		bool found = false;
		slot = -1;
		
		for(int i = 0; i < mEquippedCards.Count && i < FApp.PlayerData.NumCardSlotsUnlocked; i ++)
		{
			// The dragged card's own slot is skipped, so a drop near its origin is not reported as
			// a new slot.
			if(i == card.Index)
				continue;
			
			float xDist = Mathf.Abs(card.DragImage.ScreenConcatenatedMatrix.tx - mEquippedCards[i].ScreenConcatenatedMatrix.tx);
			float yDist = Mathf.Abs(card.DragImage.ScreenConcatenatedMatrix.ty - mEquippedCards[i].ScreenConcatenatedMatrix.ty);
			
			// A slot matches when the drag image is within half a card width horizontally and 80%
			// of a card height vertically; for a 100x150 card that means under 50 and 120 units.
			if(xDist < FCardDisplay.cDisplaySize.x * .5f && yDist < FCardDisplay.cDisplaySize.y * .8f)
			{
				slot = i;
				found = true;
				break;
			}
		}
		
		return found;
	}
	
	public FCardDisplay GetSlotDisplay(int slot)
	{
		if(mEquippedCards != null && slot >= 0 && slot < mEquippedCards.Count)
		{
			return mEquippedCards[slot];
		}
		
		return null;
	}

	
	/// <summary>
	/// Only shows an informational dialog; the output position is zero and the tap is always
	/// reported as handled.
	/// </summary>
	public bool AmbassadorCardTapped(FCardDisplay card, out Vector2 outPos)
	{
		outPos = Vector2.zero;
		FApp.HUD.OpenOkDialog("Pick Your Ambassador", "This is where you choose which Ambassador you want to bring with you on this fight", null);
		return true;
	}
	
}
