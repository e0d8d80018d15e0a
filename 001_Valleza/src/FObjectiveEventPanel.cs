/*
 * Base for entries of the objective event list. It holds the panel size from Init, plus an icon
 * sprite and a divider sprite that are created on first use and reused afterward. It also provides
 * a helper that measures wrapped text height. Derived panels call Init before layout, then use
 * ShowIcon, ShowDivider and CalculateTextHeight while positioning their own labels.
 */
using UnityEngine;

/// <summary>
/// Base class for scroll list items within the FObjectiveEventHistoryPanel
/// </summary>
public class FObjectiveEventPanel : FUIScrollListItem
{
    protected const float cPanelBorderY = 10.0f;
    protected const float cIconLeftOffset = 10.0f;

    protected FSprite mIcon = null;
    protected FSprite mDivider = null;
    protected Vector2 mPanelSize = Vector2.zero;

    /// <summary>
    /// Constructor
    /// </summary>
    public FObjectiveEventPanel() : base() { }

    public virtual void Init(Vector2 panelSize)
    {
        mPanelSize = panelSize;
    }

    public void ShowIcon(bool show, string iconTextureName, Vector2 iconSize, float offsetY, Color color)
    {
        // When hidden, the sprite is only detached, so a later show reuses it with a new texture,
        // color and constraints.
        if (show)
        {
            if (mIcon == null)
            {
                mIcon = new FSprite(iconTextureName);
            }
            else
            {
                mIcon.SetSprite(iconTextureName);
            }
            mIcon.Color = color;
            mIcon.AddSimpleConstraintX(iconSize.x, FNode.Sides.Left, FNode.Sides.Left, cIconLeftOffset);
            mIcon.AddSimpleConstraintY(iconSize.y, FNode.Sides.Top, FNode.Sides.Top, offsetY);
            AddChild(mIcon);
        }
        else
        {
            if (mIcon != null)
            {
                RemoveChild(mIcon);
            }
        }
    }

    public void ShowDivider(bool show)
    {
        if (show)
        {
            if (mDivider == null)
            {
                mDivider = new FSprite("WhiteSquare.png");
            }

            // The divider spans the width with an offset of 5 on the left and -15 on the right, as
            // a strip 2 high on the bottom edge.
            mDivider.AddConstraint(FNode.Sides.Left, null, FNode.Sides.Left, 5.0f);
            mDivider.AddConstraint(FNode.Sides.Right, null, FNode.Sides.Right, -15.0f);
            mDivider.AddSimpleConstraintY(2.0f, null, FNode.Sides.Bottom, FNode.Sides.Bottom);
            AddChild(mDivider);
        }
        else
        {
            if (mDivider != null)
            {
                RemoveChild(mDivider);
            }
        }
    }

    protected float CalculateTextHeight(FLabel label, float clipWidth, float fontSize)
    {
        if (label == null || string.IsNullOrEmpty(label.Text))
        {
            return 0.0f;
        }

        Vector2 localscale = label.LocalScale;
        // The clip width is divided by the label's x scale so wrapping is measured in the label's
        // own units; a scale at or below Epsilon skips the division.
        if (localscale.x > FUtil.Epsilon)
        {
            clipWidth = clipWidth / label.LocalScale.x;
        }

        // Height is found by building the wrapped text quads at the requested size, so this call
        // also changes the label's point size and wrap settings.
        label.PointSize = fontSize;
        label.ClipAndWrap(true);
        label.TextParams.ClipWidth = clipWidth;
        label.CreateTextQuads();
        return label.TextHeight;
    }
}
