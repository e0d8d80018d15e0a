/*
 * Scroll-list item that wraps a single card display stretched to fill the item, plus an optional
 * info button and rally flag drawn on top of the card. Init must run first to create the display.
 * SetCardData then assigns the card and records whether it is rallying, which ShowRallyFlag reads,
 * so SetCardData should be called before ShowRallyFlag.
 */
using UnityEngine;

public class FCardSlotPanel : FUIScrollListItem
{
	//////////////////////////////////////////////////////////////////////////////

	protected FPlayer Player { get; set; }
	
	protected FCardDisplay mCardDisplay;
	public FCardDisplay Card { get { return mCardDisplay; } }
	public FUICollider Collider { get { return mCardDisplay != null ? mCardDisplay.GetCollider() :null; } }

	protected FUIButton mInfoButton;
	protected FCardDisplay.CardClickedFunc mInfoFunc;
	protected FSprite mRallyFlag;
	protected bool mInRally = false;

	//////////////////////////////////////////////////////////////////////////////

	public void Init(FPlayer player, FCardDisplay.CardClickedFunc cardClickedFunc, FCardDisplay.CardClickedFunc cardDoubleClickedFunc, FScrollNode scrollNode, int index = -1)
	{
		Player = player;

		mCardDisplay = new FCardDisplay(player, false, false);
		mCardDisplay.AddConstraint(FNode.Sides.kLeft, null, FNode.Sides.kLeft, 0, FNode.ScaleControls.kScaleParent);
		mCardDisplay.AddConstraint(FNode.Sides.kRight, null, FNode.Sides.kRight, 0, FNode.ScaleControls.kScaleParent);
		mCardDisplay.AddConstraint(FNode.Sides.kTop, null, FNode.Sides.kTop, 0, FNode.ScaleControls.kScaleParent);
		mCardDisplay.AddConstraint(FNode.Sides.kBottom, null, FNode.Sides.kBottom, 0, FNode.ScaleControls.kScaleParent);

		// The display starts with no card, locked and showing its level; SetCardData supplies the
		// card later.
		mCardDisplay.Init(cardClickedFunc, cardDoubleClickedFunc, index, null, true, true, scrollNode);
		AddChild(mCardDisplay);
	}
	
	public void SetCardData(FCard item, bool isEquipped)
	{
		// A panel set up with a null player falls back to the human player from player data.
		if (Player == null) {
			Player = FApp.PlayerData.HumanPlayer;
		}
		mCardDisplay.SetCard(item, Player);
		mInRally = item != null && FApp.PlayerData.IsCardRallying(item.Name);
		
		// Newly obtained cards play their reveal animation when assigned.
		if(item != null && FApp.PlayerData.IsCardNew(item.Name))
			mCardDisplay.EnableRevealAnimation(0,0);
		ResizeChildren();
	}
	
	public void SetInfoButton(bool show, FCardDisplay.CardClickedFunc clickedFunc,
	                          FNode.Sides xSide = FNode.Sides.kLeft, FNode.Sides ySide = FNode.Sides.kTop, float size = 40)
	{
		// The button is shown only when a card is assigned; otherwise, or when show is false, any
		// existing button is disposed and the callback cleared.
		if(show && mCardDisplay != null && mCardDisplay.Card != null)
		{
			if(mInfoButton == null)
			{
				mInfoButton = new FUIButton("Info");
				mInfoButton.SetBackground("InnerButtonGreen.png");
				mInfoButton.SetForeground("MoreInfoButton.png", 0.7f);
				// Removing the handler before adding it keeps HandleInfoButton subscribed only
				// once.
				mInfoButton.HandleRelease -= HandleInfoButton;
				mInfoButton.HandleRelease += HandleInfoButton;
			}
			mInfoButton.AddSimpleConstraintX(size, mCardDisplay, xSide,xSide,0, FNode.ScaleControls.kScaleParent);
			mInfoButton.AddSimpleConstraintY(size, mCardDisplay, ySide,ySide,0, FNode.ScaleControls.kScaleParent);
			
			mCardDisplay.AddChild(mInfoButton);
			mInfoFunc = clickedFunc;
		}
		else
		{
			if(mInfoButton != null)
			{
				mInfoButton.DelayedDispose();
				mInfoButton = null;
			}
			mInfoFunc = null;
		}
		
	}
	
	/// <summary>
	/// The flag appears only when show is true and the last SetCardData found the card rallying;
	/// otherwise an existing flag is disposed.
	/// </summary>
	public void ShowRallyFlag(bool show, float size = 40)
	{
		if(mInRally && show == true)
		{
			if(mRallyFlag == null)
			{
				mRallyFlag = new FSprite("RallyFlag", "RallyFlag.png");
			}
			mRallyFlag.AddSimpleConstraintX(size, mCardDisplay, FNode.Sides.kRight,FNode.Sides.kRight,0, FNode.ScaleControls.kScaleParent);
			mRallyFlag.AddSimpleConstraintY(size, mCardDisplay, FNode.Sides.kTop,FNode.Sides.kTop,0, FNode.ScaleControls.kScaleParent);
			
			mCardDisplay.AddChild(mRallyFlag);
		}
		else
		{
			if(mRallyFlag != null)
			{
				mRallyFlag.DelayedDispose();
				mRallyFlag = null;
			}
		}
		
	}
	
	protected void HandleInfoButton (FUIButton button, FTouch touch)
	{
		if(mInfoFunc != null)
		{
			Vector2 junk;
			// The callback receives this panel's card display, and its output position is ignored.
			mInfoFunc(mCardDisplay,out junk);
		}
	}
	
	public void SetCardLevelScale(float scale)
	{
		mCardDisplay.SetLevelScale(scale);
	}
	
	public void SetCardLevelOffset(float xoff,float yoff)
	{
		mCardDisplay.SetLevelOffset(xoff,yoff);
	}

}
