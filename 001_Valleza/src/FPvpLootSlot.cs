/*
 * Builds one row of a scrolling list that shows a loot gain: a building icon with its name label
 * above it, a resource icon, and a signed amount, laid out left to right and centred in a
 * fixed-size slot. Init creates the child nodes only when the loot name is valid and the count is
 * nonzero, then attaches them and sets their layout constraints. EnablePopInFX and DisablePopInFX
 * add and remove an effect node whose win or defeat prefab is chosen when it is first created.
 */
using UnityEngine;

public class FPvpLootSlot : FUIScrollListItem
{
    public const float cIconSpacing = 32;
    public static readonly Vector2 cIconSize = new Vector2(64, 64);
    public const float cLootSlotVerticalSpacing = 20;
    /// <summary>
    /// Text space left after two icons and one gap in a 300-wide row: 300 - 64 - 64 - 32 = 140.
    /// </summary>
    public static readonly float cMaxTotalTextWidth = (300f - cIconSize.x - cIconSize.x) - cIconSpacing;
    /// <summary>
    /// The slot is 64 + 64 + 140 + 32 = 300 wide and 64 + 20 = 84 tall.
    /// </summary>
    public static readonly Vector2 cLootSlotSize = new Vector2(cIconSize.x + cIconSize.x + cMaxTotalTextWidth + cIconSpacing, cIconSize.y + cLootSlotVerticalSpacing);

    protected FLabel mBuildingNameText;
    protected FSprite mBuildingIcon;
    protected FSprite mResourceIcon;

    protected FLabel mAmountText;

    protected FNode mPopInFX;

    public FPvpLootSlot(string lootBuildingName, string lootBuildingIcon, string lootName, string lootIcon, int count) : base()
    {
        Init(lootBuildingName, lootBuildingIcon, lootName, lootIcon, count);
    }

    public void Init(string lootBuildingName, string lootBuildingIcon, string lootName, string lootIcon, int count)
    {
        if (FUtil.Valid(lootName) && count != 0)
        {
			// Keeps only the text after the last dot, so "Resource.A.B" gives "B".
			if (lootName.StartsWith("Resource.")) {
				string[] parts = lootName.Split('.');
				lootName = parts[parts.Length - 1];
			}

            // Each label and sprite is created only if it is absent, so a second Init call keeps
            // the existing text and images and only reapplies justification and constraints.
            if (mBuildingNameText == null)
            {
                mBuildingNameText = new FLabel(FHUD.DefaultStrokeFontStyle, lootBuildingName, FHUD.BodyFontSize, false, FHUD.DefaultStrokeFontSize);
            }
            mBuildingNameText.Justify(Sides.CENTER, Sides.MIDDLE);
            float buildingNameTextWidth = mBuildingNameText.TextWidth;

            if (mResourceIcon == null)
            {
                mResourceIcon = new FSprite(FUIButton.cIconPlaneCategory, lootIcon);
            }

            if (mBuildingIcon == null)
            {
                mBuildingIcon = new FSprite(FUIButton.cIconPlaneCategory, lootBuildingIcon);
            }

            if (mAmountText == null)
            {
                mAmountText = new FLabel(FHUD.DefaultStrokeFontStyle, FLoc.FormatSignedNumber(count), FHUD.LargeFontSize, false, FHUD.DefaultStrokeFontSize);
            }
            mAmountText.Justify(Sides.LEFT, Sides.MIDDLE);
            float amountTextWidth = mAmountText.TextWidth;

			// Half of the unused text width shifts the whole group right so the row sits centred;
			// an amount 40 wide gives 0.5 * (140 - 40) = 50.
			float moveOffsetX = 0.5f * (cMaxTotalTextWidth - amountTextWidth);
            AddChild(mBuildingIcon);
            AddChild(mResourceIcon);
            mBuildingIcon.AddChild(mBuildingNameText);

            AddChild(mAmountText);
            mBuildingNameText.AddSimpleConstraintX(buildingNameTextWidth, mBuildingIcon, Sides.CENTER, Sides.CENTER, 0, ScaleControls.Internal);
            // The name label's bottom is pinned FHUD.Margin from the building icon's top, which
            // places it above the icon.
            mBuildingNameText.AddSimpleConstraintY(mBuildingNameText.TextHeight, mBuildingIcon, Sides.BOTTOM, Sides.TOP, FHUD.Margin, ScaleControls.Internal);
            mBuildingIcon.AddSimpleConstraintX(cIconSize.x, Sides.LEFT, Sides.LEFT, moveOffsetX, ScaleControls.Internal);
            mBuildingIcon.AddSimpleConstraintY(cIconSize.y, Sides.MIDDLE, Sides.MIDDLE, 0, ScaleControls.Internal);

            // The resource icon starts one icon width plus the gap after the building icon, and
            // the amount starts one more icon width further on.
            mResourceIcon.AddSimpleConstraintX(cIconSize.x, Sides.LEFT, Sides.LEFT, moveOffsetX + cIconSize.x + cIconSpacing, ScaleControls.Internal);
            mResourceIcon.AddSimpleConstraintY(cIconSize.y, Sides.MIDDLE, Sides.MIDDLE, 0, ScaleControls.Internal);
            mAmountText.AddSimpleConstraintX(amountTextWidth, Sides.LEFT, Sides.LEFT, moveOffsetX + cIconSize.x + cIconSize.x + cIconSpacing, ScaleControls.Internal);
            mAmountText.AddSimpleConstraintY(mAmountText.TextHeight, Sides.MIDDLE, Sides.MIDDLE, 0, ScaleControls.Internal);

            AddSimpleConstraintX(cLootSlotSize.x, Sides.CENTER, Sides.CENTER, 0, ScaleControls.Internal);
            AddSimpleConstraintY(cLootSlotSize.y, Sides.MIDDLE, Sides.MIDDLE, 0, ScaleControls.Internal);
        }
    }

    public void EnablePopInFX(bool inWinState)
    {
        // The prefab is chosen only when the node is first created; later calls with a different
        // inWinState reuse that node.
        if(mPopInFX == null)
        {
            if (inWinState)
            {
                mPopInFX = new FGameObjectNode("Prefabs/FX/FXEndGameGains");
            }
            else
            {
                mPopInFX = new FGameObjectNode("Prefabs/FX/FXEndGameGainsDefeat");
            }
        }
        mPopInFX.sortZ = 1000f;
        AddChild(mPopInFX);
        mPopInFX.MoveToBottom();
    }

    public void DisablePopInFX()
    {
        if (mPopInFX != null)
        {
            FNode.Cleanup(mPopInFX);
            // Clearing the field lets a later EnablePopInFX build a new node and choose the prefab
            // again.
            mPopInFX = null;
        }
    }
}
