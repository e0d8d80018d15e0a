/*
 * Shows one recipe as a slot in a scrollable inventory list, or a blank placeholder slot.
 * Initialize stores the recipe, reads its count from either the protected or the regular player
 * inventory through UpdateRecipe, then builds or reuses the child widgets and lays them out
 * against the slot size. UpdateRecipeDisplayText refreshes the count and switches between the
 * vault icon and the "new" label, and it relies on the widgets Initialize creates.
 * HandleSellButton sells the recipe locally first and then confirms with the server. The static
 * comparers sort slots by name, by count or by rarity, and fall back to the name order on ties.
 */
using System;
using Valleza.Shared.Commands;
using UnityEngine;

public class FInventorySlotItem : FUIScrollListItem
{
    protected FLabel mLabel = null;
    protected FLabel mNewLabel = null;
    protected FRecipeDisplay mRecipeDisplay = null;
    protected FSlicedSprite mBlankSpot = null;
    protected FRecipe mRecipe = null;
    protected string mRecipeName = string.Empty;
    protected int mCurrentCount = 0;
    protected int mDeltaCount = 0;
    protected FRecipe.RecipeRarity mRecipeRarity;
    /// <summary>
    /// Chooses which inventory the count is read from, whether the vault icon or the "new" label is
    /// shown, and the tie order in CompareAlpha.
    /// </summary>
    protected bool mIsProtected = false;
    protected FSprite mVaultIcon = null;

    public string RecipeName { get { return mRecipeName; } }
    public int RecipeCount { get { return mCurrentCount; } }
    public int DeltaCount { get { return mDeltaCount; } set { mDeltaCount = value; } }
    public FRecipe.RecipeRarity RecipeRarity { get { return mRecipeRarity; } }

    /// <summary>
    /// If mRecipe is null, the previous name, rarity and count stay as they are. A recipe missing
    /// from the chosen inventory gets a count of 0, because TryGetValue sets its out value to the
    /// default when the key is absent.
    /// </summary>
    public void UpdateRecipe()
    {
        if (mRecipe != null)
        {
            mRecipeName = mRecipe.Name;
            mRecipeRarity = mRecipe.Rarity;
            int count = 0;
            if (mIsProtected)
            {
                FApp.PlayerData.ProtectedInventory.TryGetValue(mRecipeName, out count);
            }
            else
            {
                FApp.PlayerData.Inventory.TryGetValue(mRecipeName, out count);
            }
            mCurrentCount = count;
        }
    }

    public void Initialize(FRecipe recipe, Vector2 slotSize, bool isProtected)
    {
        // A null recipe returns before any field changes, so the slot keeps showing whatever it
        // held before.
        if (recipe == null) { return; }

        mRecipe = recipe;
        mDeltaCount = 0;
        mIsProtected = isProtected;
        UpdateRecipe();

        // The icon is 72 by 72, and the border around it is 1.5 times that, 108 by 108.
        float size = 72f;
        // Child widgets are created once and reused when a pooled slot is initialized again, with
        // their constraints reapplied; the recipe display is built again for the new recipe.
        if (mRecipeDisplay != null)
        {
            RemoveChild(mRecipeDisplay);
            mRecipeDisplay = null;
        }

        if (mRecipeDisplay == null)
        {
            mRecipeDisplay = new FRecipeDisplay();
            var size2 = new Vector2(size, size);
            mRecipeDisplay.BorderSize = new Vector2(size2.x * 1.5f, size2.y * 1.5f);
            mRecipeDisplay.IconSize = size2;
            mRecipeDisplay.Initialize(recipe.Name, FApp.HUD.PageInventory, mIsProtected);
            mRecipeDisplay.SetText(mCurrentCount.ToString());
            mRecipeDisplay.Text.AddSimpleConstraintX(size2.x, mRecipeDisplay.Icon, FNode.Sides.RIGHT, FNode.Sides.RIGHT, 5f,
                                                        FNode.ScaleControls.IMAGE);
            mRecipeDisplay.Text.AddSimpleConstraintY(34f, mRecipeDisplay.Icon, FNode.Sides.BOTTOM, FNode.Sides.BOTTOM, -5f,
                                                        FNode.ScaleControls.IMAGE);
        }

        mRecipeDisplay.AddSimpleConstraintX(slotSize.x, null, FNode.Sides.CENTER_X, FNode.Sides.CENTER_X, 0.0f, FNode.ScaleControls.IMAGE);
        // The height uses slotSize.x, so the display fills a square at the top of the slot.
        mRecipeDisplay.AddSimpleConstraintY(slotSize.x, null, FNode.Sides.TOP, FNode.Sides.TOP, 0.0f, FNode.ScaleControls.IMAGE);
        AddChild(mRecipeDisplay);

        if (mLabel == null)
        {
            mLabel = new FLabel(recipe.Name + "Label", FHUD.DefaultFontStyle, recipe.DisplayName, 24f, true);
            mLabel.ClipAndWrap(true);
            mLabel.JustificationY = FNode.Sides.TOP;
        }
        mLabel.Text = recipe.DisplayName;
        mLabel.AddSimpleConstraintX(slotSize.x, null, FNode.Sides.CENTER_X, FNode.Sides.CENTER_X, 0.0f, FNode.ScaleControls.IMAGE);
        // The label fills the height left below that square, plus 7. For a 120 by 180 slot, the
        // display is 120 tall and the label is 180 - 120 + 7 = 67 tall, anchored 5 up from the
        // bottom.
        mLabel.AddSimpleConstraintY(slotSize.y - slotSize.x + 7f, null, FNode.Sides.BOTTOM, FNode.Sides.BOTTOM, 5.0f, FNode.ScaleControls.IMAGE);
        AddChild(mLabel);

        if (mNewLabel == null)
        {
            mNewLabel = new FLabel("NEWLabel", FHUD.DefaultStrokeTitleFontStyle, FLoc.GetString("NewExclamation", false), 24f, true);
            mNewLabel.Color = FUtil.FromHex(Color, "fefb6c");
        }
        mNewLabel.AddSimpleConstraintX(mNewLabel.TextWidth, null, FNode.Sides.CENTER_X, FNode.Sides.CENTER_X, 0.0f, FNode.ScaleControls.IMAGE);
        mNewLabel.AddSimpleConstraintY(mNewLabel.TextHeight, mRecipeDisplay.Border, FNode.Sides.TOP, FNode.Sides.CENTER_Y, 20.0f, FNode.ScaleControls.IMAGE);
        AddChild(mNewLabel);

        if (mVaultIcon == null)
        {
            string vaultResource = FApp.ResourceManager.GetResourceIcon(FApp.ResourceManager.ResourceIDs.ProtectedInventory, false);
            mVaultIcon = new FSprite("VaultIcon", vaultResource);
        }
        mVaultIcon.AddSimpleConstraintX(40.0f, mRecipeDisplay.Border, FNode.Sides.LEFT, FNode.Sides.LEFT,
                                            -10.0f, FNode.ScaleControls.IMAGE);
        mVaultIcon.AddSimpleConstraintY(40.0f, mRecipeDisplay.Border, FNode.Sides.TOP, FNode.Sides.CENTER_Y,
                                            15.0f, FNode.ScaleControls.IMAGE);
        AddChild(mVaultIcon);
    }

    public void InitializeBlankSlot(Vector2 slotSize)
    {
        if (mBlankSpot == null)
        {
            mBlankSpot = new FSlicedSprite("BlankSlot", "BGTrans.png");
        }
        mBlankSpot.AddSimpleConstraintX(90.0f, null, FNode.Sides.CENTER_X, FNode.Sides.CENTER_X, 0.0f, FNode.ScaleControls.IMAGE);
        mBlankSpot.AddSimpleConstraintY(90.0f, null, FNode.Sides.TOP, FNode.Sides.TOP, 2.0f, FNode.ScaleControls.IMAGE);
        AddChild(mBlankSpot);
    }

    /// <summary>
    /// While the story popup is open, a press only goes through if it is the button the story
    /// expects and the story can advance. Any other press is ignored.
    /// </summary>
    protected void HandleSellButton(FUIButton button, FTouch touch)
    {
        if (FApp.HUD.PageStoryPopup.On)
        {
            if (FApp.HUD.PageStoryPopup.IsMatchingButtonInput(button.Name) && FApp.HUD.PageStoryPopup.CanAdvanceStory())
            {
                FApp.HUD.PageStoryPopup.AdvanceStory(false);
            }
            else
            {
                return;
            }
        }

        if (!FUtil.Valid(mRecipeName))
        {
            return;
        }

        // The server is only asked to sell after the local sell succeeds. If the server rejects
        // it, the game restarts as out of sync instead of keeping a local state that differs from
        // the server.
        if (FApp.PlayerData.HandleSellRecipe(mRecipeName, false))
        {
            Valleza.Server.FServer.Player.SellRecipe(mRecipeName, false, validity =>
            {
                if (validity.IsSuccess)
                {
                    FApp.PlayerData.Save(false);
                }
                else
                {
                    Valleza.Server.FServer.RestartGame(Valleza.Server.FServer.ConnectionLostReason.OutOfSync);
                }
            });
        }
    }

    /// <summary>
    /// Initialize must have run before this, since mRecipeDisplay, mVaultIcon and mNewLabel are
    /// only created there.
    /// </summary>
    public void UpdateRecipeDisplayText()
    {
        mRecipeDisplay.SetText(mCurrentCount.ToString());
        if (mIsProtected)
        {
            mVaultIcon.Visible = true;
            mNewLabel.Visible = false;
        }
        else
        {
            mVaultIcon.Visible = false;
            int count = 0;
            FApp.PlayerData.InventoryGains.TryGetValue(mRecipeName, out count);
            // The "new" label shows only for unprotected slots whose recipe has a positive count
            // in InventoryGains.
            mNewLabel.Visible = count > 0;
        }
    }

    /// <summary>
    /// Null slots sort before non-null ones, and two nulls are equal.
    /// </summary>
    public static int CompareAlpha(FInventorySlotItem a, FInventorySlotItem b)
    {
        if (a == null)
        {
            return (b != null) ? -1 : 0;
        }

        if (b == null)
        {
            return 1;
        }

        int retval = a.RecipeName.CompareTo(b.RecipeName);

        if (retval == 0)
        {
            // For equal names the bool comparison is negated, so the protected slot (true) sorts
            // before the unprotected one.
            retval = -(a.mIsProtected.CompareTo(b.mIsProtected));
        }

        return retval;
    }

    public static int CompareCount(FInventorySlotItem a, FInventorySlotItem b)
    {
        if (a == null)
        {
            return (b != null) ? -1 : 0;
        }

        if (b == null)
        {
            return 1;
        }

        // Handle comparison.
        int retval = -a.RecipeCount.CompareTo(b.RecipeCount);

        if (retval == 0)
        {
            retval = CompareAlpha(a, b);
        }

        return retval;
    }

    public static int CompareRarity(FInventorySlotItem a, FInventorySlotItem b)
    {
        if (a == null)
        {
            return (b != null) ? -1 : 0;
        }

        if (b == null)
        {
            return 1;
        }

        // Handle comparison.
        int retval = -((int)a.RecipeRarity).CompareTo((int)b.RecipeRarity);

        if (retval == 0)
        {
            retval = CompareAlpha(a, b);
        }

        return retval;
    }
}
