/*
 * Lays out one entry of the objective event list: a colored title beside an icon, then one
 * indented gray label per detail string, with an optional divider. Init must run first, because it
 * stores the panel size in the base class and creates the title label that SetData fills in. Each
 * SetData call recolors and re-measures the title and replaces all detail labels with new ones. It
 * stacks them downward from a running height, then sets ItemSize so the scroll list knows how tall
 * the entry is.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scroll list item that details a particular event within the event history widget.
/// </summary>
public class FObjectiveEventDetailsPanel : FObjectiveEventPanel
{
    protected const float cTitleFontSize = 16.0f;
    protected const float cTextLeftOffset = 10.0f;
    protected const float cTextRightOffset = 5.0f;
    protected const float cTextVerticalSpacing = 2.0f;
    protected const float cDetailTextLeftIndent = 7.0f;

    protected FLabel mTitleLabel = null;
    protected List<FLabel> mDetailLabels = null;
    protected FObjectiveEventDetailsData mEventData = null;

    /// <summary>
    /// Constructor
    /// </summary>
    public FObjectiveEventDetailsPanel() : base() { }

    public override void Init(Vector2 panelSize)
    {
        base.Init(panelSize);

        // The title label is created once and kept across repeated Init calls; only the AddChild
        // is repeated.
        if (mTitleLabel == null)
        {
            mTitleLabel = new FLabel(FHUD.DefaultFontStyle, string.Empty, cTitleFontSize, true, 8.0f); 
            mTitleLabel.JustificationX = FNode.Sides.Left;
            mTitleLabel.JustificationY = FNode.Sides.Top;
            mTitleLabel.Color = Color.white;
        }
        AddChild(mTitleLabel);
    }

    public void SetData(FObjectiveEventDetailsData data, bool showDivider)
    {
        // A null data object leaves the panel showing whatever it held before, and ItemSize is not
        // changed.
        if (data == null)
        {
            return;
        }
        mEventData = data;

        Color titleColor = Color.white;
        Vector2 iconSize = Vector2.zero;
        string iconTextureName = string.Empty;
        Color iconColor = Color.white;
        // Alert events get the larger icon and a white title; every other event type gets the
        // smaller indent icon and the colored title.
        if (mEventData.EventType == FObjectiveEventDetailsData.EventTypes.Alert)
        {
            iconSize.Set(15.0f, 15.0f);
            iconTextureName = "LightningBolt.png";
            iconColor = FUtil.FromHex(Color, "D00000"); // LIGHTNING BOLT EMBLEM
            titleColor = Color.white;
        }
        else
        {
            iconSize.Set(12.0f, 12.0f);
            iconTextureName = "ObjPanelTextIndent.png";
            titleColor = FUtil.FromHex(Color, "DAAE26"); // WIDGET TITLE COLOR LETTERING
            iconColor = Color.white;     
        }

        ShowDivider(showDivider);
        
        // Horizontal start of the text, to the right of the icon; for a non-alert event this is 10
        // + 12 + 10 = 32.
        float hStart = cPanelBorderY + iconSize.x + cIconLeftOffset;
        float titleWidth = mPanelSize.x - hStart - cTextRightOffset;
        float maxHeight = 0f;
        mTitleLabel.Text = mEventData.ObjectiveTitle;
        mTitleLabel.Color = titleColor;
        float titleHeight = CalculateTextHeight(mTitleLabel, titleWidth, cTitleFontSize);
        mTitleLabel.AddSimpleConstraintX(titleWidth, FNode.Sides.Left, FNode.Sides.Left, hStart);
        // Whichever of title and icon is shorter is centered against the other: with a 12-high
        // icon and a 20-high title, the title sits 10 below the top and the icon sits 10 + 4 = 14
        // below it.
        float titleOffsetY = cPanelBorderY + Mathf.Max(0.0f, (iconSize.y - titleHeight) * 0.5f);
        mTitleLabel.AddSimpleConstraintY(titleHeight + 5.0f, FNode.Sides.Top, FNode.Sides.Top, titleOffsetY * -1.0f);

        float iconOffsetY = cPanelBorderY + Mathf.Max(0.0f, (titleHeight - iconSize.y) * 0.5f);
        ShowIcon(true, iconTextureName, iconSize, iconOffsetY * -1.0f, iconColor);

        // Running height of the content so far; each detail label is placed at its current value
        // and then adds its own height to it.
        maxHeight = cPanelBorderY + Mathf.Max(iconSize.y, titleHeight);

        // Clear out the old detail labels
        ClearDetailLabels();
        if(mDetailLabels == null)
        {
            mDetailLabels = new List<FLabel>();
        }

        // Add indent for these labels
        hStart = hStart + cDetailTextLeftIndent;
        titleWidth = titleWidth - cDetailTextLeftIndent;

        // Add new labels for our objective details
        for(int o = 0; o<mEventData.ObjectiveDetails.Count; o++)
        {
            // Spacing is added before each label, so the first detail also sits 2 below the title;
            // detail labels use the same font size as the title.
            maxHeight += cTextVerticalSpacing;
            FLabel detailLabel = new FLabel(FHUD.DefaultFontStyle, mEventData.ObjectiveDetails[o], cTitleFontSize, true, 8.0f);
            detailLabel.JustificationX = FNode.Sides.Left;
            detailLabel.JustificationY = FNode.Sides.Top;
            detailLabel.Color = FUtil.FromHex(Color, "C0C0C0");
            float detailLabelHeight = CalculateTextHeight(detailLabel, titleWidth, cTitleFontSize);
            detailLabel.AddSimpleConstraintX(titleWidth, FNode.Sides.Left, FNode.Sides.Left, hStart);
            detailLabel.AddSimpleConstraintY(detailLabelHeight + 5.0f, FNode.Sides.Top, FNode.Sides.Top, maxHeight * -1.0f);
            AddChild(detailLabel);
            mDetailLabels.Add(detailLabel);
            maxHeight += detailLabelHeight;
        }
        
        ResizeChildren();
        maxHeight += cPanelBorderY;        

        // The entry is never shorter than the panel size given to Init, nor shorter than the icon
        // plus a border above and below.
        float minHeight = Mathf.Max(mPanelSize.y, iconSize.y + cPanelBorderY * 2.0f);
        if(maxHeight < minHeight)
        {
            maxHeight = minHeight;
        }

        ItemSize = new Vector2(mPanelSize.x, maxHeight);
    }

    protected void ClearDetailLabels()
    {
        if (mDetailLabels != null)
        {
            // Old labels are detached and dropped, because SetData builds new ones on every call.
            for (int d = 0; d < mDetailLabels.Count; ++d)
            {
                RemoveChild(mDetailLabels[d]);
            }
            mDetailLabels.Clear();
        }
    }
}
