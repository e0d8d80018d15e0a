/*
 * Builds one row of a scrolling reward list: a main icon with an optional inner icon on its left,
 * a text label filling the remaining width, an optional second icon pinned at the right, and an
 * optional highlight effect placed first among the children. Initialize must run before SetText,
 * because the label is created there. Sprites and the label are created once and reused, and their
 * constraints are applied again on each call. The highlight's on/off state survives removal from
 * the stage, so the effect is rebuilt when the row returns.
 */
using UnityEngine;

public class FRewardDisplayItem : FUIScrollListItem
{
	protected FSprite mRewardIcon;

	protected FSprite mRewardInner;

	protected FSprite mSecondIcon;

	protected FSprite mSecondInner;

	protected FLabel mRewardText;

	protected FGameObjectNode mHighlightFXNode;

	protected bool mHighlightActive;

	public void Initialize(Vector2 size, string iconName, string text, string innerIcon = null)
	{
		base.Initialize();
		if (this.mRewardIcon == null)
		{
			this.mRewardIcon = new FSprite(iconName);
		}
		// The icon is a square of row height minus 10. For example, a 400x80 row gives a 70x70
		// icon placed 20 in from the left edge.
		this.mRewardIcon.AddSimpleConstraintX(size.y - 10f, null, FNode.Sides.Left, FNode.Sides.Left, 20f, FNode.ScaleControls.NotScaled);
		this.mRewardIcon.AddSimpleConstraintY(size.y - 10f, null, FNode.Sides.CenterY, FNode.Sides.CenterY, 0f, FNode.ScaleControls.NotScaled);
		base.AddChild(this.mRewardIcon);
		if (FUtil.Valid(innerIcon))
		{
			if (this.mRewardInner == null)
			{
				this.mRewardInner = new FSprite(innerIcon);
			}
			this.mRewardInner.AddSimpleConstraintX(size.y - 20f, this.mRewardIcon, FNode.Sides.CenterX, FNode.Sides.CenterX, 0f, FNode.ScaleControls.NotScaled);
			this.mRewardInner.AddSimpleConstraintY(size.y - 20f, this.mRewardIcon, FNode.Sides.CenterY, FNode.Sides.CenterY, 0f, FNode.ScaleControls.NotScaled);
			base.AddChild(this.mRewardInner);
		}
		if (this.mRewardText == null)
		{
			this.mRewardText = new FLabel("text", FHUD.DefaultTitleFontStyle, text, 24f, true, FLabel.cMinPointSize);
			this.mRewardText.Justify(FNode.Sides.Left, FNode.Sides.CenterY);
		}
		// The label width is the row width minus the icon box and margins. A 400x80 row gives
		// 400-80-30 = 290, starting 10 right of the icon.
		this.mRewardText.AddSimpleConstraintX(size.x - size.y - 30f, this.mRewardIcon, FNode.Sides.Right, FNode.Sides.Left, 10f, FNode.ScaleControls.NotScaled);
		this.mRewardText.AddSimpleConstraintY(size.y - 10f, this.mRewardIcon, FNode.Sides.CenterY, FNode.Sides.CenterY, 0f, FNode.ScaleControls.NotScaled);
		base.AddChild(this.mRewardText);
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		if (this.mHighlightActive && this.mHighlightFXNode == null)
		{
			// The flag is cleared first because SetHighlight returns early when the requested
			// state already matches mHighlightActive.
			this.mHighlightActive = false;
			this.SetHighlight(true);
		}
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		// SetHighlight(false) clears the flag, so the saved value is restored to let
		// HandleAddedToStage rebuild the effect later.
		bool highlightActive = this.mHighlightActive;
		this.SetHighlight(false);
		this.mHighlightActive = highlightActive;
	}

	public void SetText(string text)
	{
		this.mRewardText.Text = text;
	}

	public void SetSecondIcon(string iconName, float size, string innerIcon = null)
	{
		if (this.mSecondIcon == null)
		{
			this.mSecondIcon = new FSprite(iconName);
		}
		// This is pinned 50 in from the right edge; size is the square's side before the 10 margin
		// is taken off.
		this.mSecondIcon.AddSimpleConstraintX(size - 10f, null, FNode.Sides.Right, FNode.Sides.Right, -50f, FNode.ScaleControls.NotScaled);
		this.mSecondIcon.AddSimpleConstraintY(size - 10f, null, FNode.Sides.CenterY, FNode.Sides.CenterY, 0f, FNode.ScaleControls.NotScaled);
		base.AddChild(this.mSecondIcon);
		if (FUtil.Valid(innerIcon))
		{
			if (this.mSecondInner == null)
			{
				this.mSecondInner = new FSprite(innerIcon);
			}
			this.mSecondInner.AddSimpleConstraintX(size - 20f, this.mSecondIcon, FNode.Sides.CenterX, FNode.Sides.CenterX, 0f, FNode.ScaleControls.NotScaled);
			this.mSecondInner.AddSimpleConstraintY(size - 20f, this.mSecondIcon, FNode.Sides.CenterY, FNode.Sides.CenterY, 0f, FNode.ScaleControls.NotScaled);
			base.AddChild(this.mSecondInner);
		}
	}

	public void RemoveSecondIcon()
	{
		if (this.mSecondIcon != null)
		{
			this.mSecondIcon.DelayedDispose();
			// Nulling the fields lets a later SetSecondIcon create fresh sprites.
			this.mSecondIcon = null;
		}
		if (this.mSecondInner != null)
		{
			this.mSecondInner.DelayedDispose();
			this.mSecondInner = null;
		}
	}

	public void SetHighlight(bool show)
	{
		if (show == this.mHighlightActive)
		{
			return;
		}
		this.mHighlightActive = show;
		if (show && this.mHighlightFXNode == null)
		{
			// If Build returns null, mHighlightActive stays true with no effect node, and the next
			// add to the stage tries again.
			FGOTreeInstance fGOTreeInstance = FGOTreeManager.Build("FXRallyBonusBack", null);
			if (fGOTreeInstance != null)
			{
				this.mHighlightFXNode = new FGameObjectNode(fGOTreeInstance.Base, false, fGOTreeInstance.BasePrefab);
				this.mHighlightFXNode.GameObj.transform.eulerAngles = new Vector3(0f, 180f, 0f);
				this.mHighlightFXNode.Position = new Vector2(-75f, 0f);
				// Index 0 puts the effect before the icons and text in child order.
				base.AddChildAtIndex(this.mHighlightFXNode, 0);
			}
		}
		else if (this.mHighlightFXNode != null)
		{
			this.mHighlightFXNode.DestroyGameObject();
			this.mHighlightFXNode.DelayedDispose();
			this.mHighlightFXNode = null;
		}
	}
}
