using UnityEngine;

/// <summary>
/// One reward of a raid in the game-over page's column: the resource's icon and amount, what the
/// rallying cards add to it, and the card that rallied for it, if any.
/// </summary>
public class FPvpRewardsSlot : FUIScrollListItem
{
	public static readonly Vector2 cRewardsSlotSize = new Vector2 (560, 100);

	protected FSprite mIcon;

	protected FLabel mAmountText;

	protected FLabel mBonusText;

	protected FCardDisplay mRallyCard;

	public void Init (string resourceName, int amount, int bonus, FCard rallyCard)
	{
		Init (resourceName, amount, bonus != 0 ? FLoc.FormatSignedNumber (bonus) : string.Empty, rallyCard);
	}

	/// <summary>
	/// The bonus is shown as given, such as the name of a bonus recipe; nothing when it is null.
	/// </summary>
	public void Init (string resourceName, int amount, string bonus, FCard rallyCard)
	{
		Initialize ();
		FResourceType type = FApp.ResourceManager.GetType (resourceName);
		mIcon = new FSprite ("RewardIcon", type != null ? type.Icon : resourceName);
		mIcon.AddSimpleConstraintX (cRewardsSlotSize.y - 20, null, Sides.Left, Sides.Left, 10);
		mIcon.AddSimpleConstraintY (cRewardsSlotSize.y - 20, null, Sides.Middle, Sides.Middle, 0);
		AddChild (mIcon);
		mAmountText = new FLabel ("RewardAmount", FHUD.DefaultStrokeFontStyle, amount.ToString (), FHUD.LargeFontSize);
		mAmountText.AddSimpleConstraintX (160, null, Sides.Left, Sides.Left, cRewardsSlotSize.y);
		mAmountText.AddSimpleConstraintY (cRewardsSlotSize.y, null, Sides.Middle, Sides.Middle, 0);
		AddChild (mAmountText);
		mBonusText = new FLabel ("RewardBonus", FHUD.DefaultStrokeFontStyle, bonus ?? string.Empty, FHUD.BodyFontSize);
		mBonusText.AddSimpleConstraintX (200, null, Sides.Left, Sides.Left, cRewardsSlotSize.y + 170);
		mBonusText.AddSimpleConstraintY (cRewardsSlotSize.y, null, Sides.Middle, Sides.Middle, 0);
		AddChild (mBonusText);
		if (rallyCard != null) {
			mRallyCard = new FCardDisplay (FApp.PlayerData.HumanPlayer, false, false);
			mRallyCard.AddSimpleConstraintX (FCardDisplay.cDisplaySize.x * (cRewardsSlotSize.y / FCardDisplay.cDisplaySize.y), null, Sides.Right, Sides.Right, -10);
			mRallyCard.AddSimpleConstraintY (cRewardsSlotSize.y, null, Sides.Middle, Sides.Middle, 0);
			mRallyCard.Init (null, null, -1, rallyCard, false, false);
			AddChild (mRallyCard);
		}
	}
}
