using UnityEngine;

/// <summary>
/// A recipe's icon in its border, with a count over the icon's corner; the vault's recipes have a
/// border of their own.
/// </summary>
public class FRecipeDisplay : FNode
{
	protected FSlicedSprite mBorder;

	protected FSprite mIcon;

	protected FLabel mText;

	public FRecipeDisplay ()
		: base ("RecipeDisplay")
	{
	}

	public Vector2 BorderSize { get; set; }

	public Vector2 IconSize { get; set; }

	public FSlicedSprite Border { get { return mBorder; } }

	public FSprite Icon { get { return mIcon; } }

	public FLabel Text { get { return mText; } }

	/// <summary>
	/// The recipe's icon, in the border of the inventory or of the vault, on the inventory page.
	/// </summary>
	public void Initialize (string recipeName, FPageInventory page, bool isProtected)
	{
		mBorder = new FSlicedSprite ("RecipeBorder", isProtected ? "RecipeBorderVault.png" : "RecipeBorder.png");
		mBorder.AddSimpleConstraint (BorderSize);
		AddChild (mBorder);
		mIcon = new FSprite ("RecipeIcon", "Recipe" + recipeName + ".png");
		mIcon.AddSimpleConstraint (IconSize);
		AddChild (mIcon);
		mText = new FLabel ("RecipeCount", FHUD.DefaultStrokeFontStyle, string.Empty, FHUD.BodyFontSize);
		mText.Justify (Sides.Right, Sides.Bottom);
		AddChild (mText);
	}

	public void SetText (string text)
	{
		mText.Text = text;
	}
}
