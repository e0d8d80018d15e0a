using UnityEngine;

/// <summary>
/// One item won in a level, in the game-over page's row: a card, or a resource or a recipe with
/// how many, and an effect behind it as it pops in.
/// </summary>
public class FWinItemSlot : FUIScrollListItem
{
	protected FCardDisplay mCardDisplay;

	protected FSprite mIcon;

	protected FLabel mCountText;

	protected FNode mPopInFX;

	/// <summary>
	/// A card, shown as the player has it; else the resource or recipe named, with its count.
	/// </summary>
	public void Init (FCard card, FUIScrollList list, string resourceName = null, string recipeName = null, int count = 0)
	{
		Initialize ();
		if (card != null) {
			mCardDisplay = new FCardDisplay (FApp.PlayerData.HumanPlayer, false, false);
			mCardDisplay.AddConstraint (Sides.Left, null, Sides.Left, 0);
			mCardDisplay.AddConstraint (Sides.Right, null, Sides.Right, 0);
			mCardDisplay.AddConstraint (Sides.Top, null, Sides.Top, 0);
			mCardDisplay.AddConstraint (Sides.Bottom, null, Sides.Bottom, 0);
			mCardDisplay.Init (null, null, -1, card, false, true, list);
			AddChild (mCardDisplay);
			return;
		}
		string icon = "Recipe" + recipeName + ".png";
		if (FUtil.Valid (resourceName)) {
			FResourceType type = FApp.ResourceManager.GetType (resourceName);
			icon = type != null ? type.Icon : resourceName;
		}
		mIcon = new FSprite ("WinItemIcon", icon);
		mIcon.AddConstraint (Sides.Left, null, Sides.Left, 10);
		mIcon.AddConstraint (Sides.Right, null, Sides.Right, -10);
		mIcon.AddConstraint (Sides.Top, null, Sides.Top, -10);
		mIcon.AddConstraint (Sides.Bottom, null, Sides.Bottom, 40);
		AddChild (mIcon);
		mCountText = new FLabel ("WinItemCount", FHUD.DefaultStrokeFontStyle, FLoc.FormatSignedNumber (count), FHUD.LargeFontSize);
		mCountText.AddConstraint (Sides.Left, null, Sides.Left, 0);
		mCountText.AddConstraint (Sides.Right, null, Sides.Right, 0);
		mCountText.AddSimpleConstraintY (40, null, Sides.Bottom, Sides.Bottom, 0);
		AddChild (mCountText);
	}

	public void EnablePopInFX (bool inWinState)
	{
		if (mPopInFX == null) {
			mPopInFX = new FGameObjectNode (inWinState ? "Prefabs/FX/FXEndGameGains" : "Prefabs/FX/FXEndGameGainsDefeat");
		}
		mPopInFX.sortZ = 1000f;
		AddChild (mPopInFX);
		mPopInFX.MoveToBottom ();
	}

	public void DisablePopInFX ()
	{
		if (mPopInFX != null) {
			FNode.Cleanup (mPopInFX);
			mPopInFX = null;
		}
	}
}
