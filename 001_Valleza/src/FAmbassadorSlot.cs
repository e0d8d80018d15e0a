/*
 * Builds one row of an ambassador picker list: a button background holding a star-level badge, the
 * card's visual and the player's name, all laid out from the size passed to Initialize. Calling
 * Initialize again on the same slot reuses the background, badge and label, while the visual is
 * released and rebuilt. Releasing the button passes the slot's ambassador to the stored callback
 * and then closes the picker page.
 */
using System;
using Valleza.Server.Data;
using UnityEngine;

public class
    FAmbassadorSlot : FUIScrollListItem
{
    protected FUIButton mBackground;
    protected FUIVisualText mLevel;
    protected FNode mVisual;
    protected FLabel mName;
    protected FAvailableAmbassador mAmbassador;
    /// <summary>
    /// Initialize assigns this field directly, so any handler added earlier through the event is
    /// replaced.
    /// </summary>
    private Action<FAvailableAmbassador> mSelectedAmbassadorEvent = null;

    public FAmbassadorSlot()
    {
    }

    protected event Action<FAvailableAmbassador> SelectedAmbassadorEvent
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add
        {
            mSelectedAmbassadorEvent += value;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove
        {
            mSelectedAmbassadorEvent -= value;
        }
    }

    public FAvailableAmbassador Ambassador
    {
        get { return mAmbassador; }
    }

    public bool Initialize(FAvailableAmbassador ambassador, Vector2 size,
        Action<FAvailableAmbassador> theEvent)
    {
        // The ambassador and callback are stored before the checks, so a call that returns false
        // still records them.
        Initialize();
        mAmbassador = ambassador;
        mSelectedAmbassadorEvent = theEvent;
        if (null == ambassador)
        {
            return false;
        }

        if (!FUtil.Valid(ambassador.CardName))
        {
            return false;
        }

        FCard card = FApp.CardManager.GetCard(ambassador.CardName);

        if (null == mBackground)
        {
            mBackground = new FUIButton();
            mBackground.SetBackground("VectorBox04.png", false);
            // Removing before adding keeps at most one subscription of this handler on the button.
            mBackground.HandleRelease -= HandleSlotButton;
            mBackground.HandleRelease += HandleSlotButton;
        }

        mBackground.AddSimpleConstraintX(size.x, null, FNode.Sides.CenterX, FNode.Sides.CenterX, 0f,
            FNode.ScaleControls.Uniform);
        mBackground.AddSimpleConstraintY(size.y, null, FNode.Sides.CenterY, FNode.Sides.CenterY, 0f,
            FNode.ScaleControls.Uniform);
        AddChild(mBackground);


        float levelWidth = 70f;
        float levelHeight = 48f;
        float visualSize = 100f;
        // The name gets what is left after the badge, the visual and 50 units of margin; for a row
        // 500 wide that is 500 - 70 - 100 - 50 = 280.
        float nameWidth = size.x - levelWidth - visualSize - 50f;

        if (null == mLevel)
        {
            mLevel = new FUIVisualText("AmbassadorLevel");
            mLevel.SetBackground("CardStar.png");
        }

        // The level text is set on every Initialize, so a reused badge shows this ambassador's star level.
        int starLevel = card.GetLevelForXP(ambassador.XP);
        mLevel.SetText(starLevel.ToString(), FHUD.DefaultStrokeFontStyle, levelHeight);
        mLevel.SetTextColor(Color.white);
        mLevel.JustifyText(levelWidth, levelHeight + 4, FNode.Sides.CenterX, FNode.Sides.CenterX, -1f,
            FNode.Sides.CenterY, FNode.Sides.CenterY, 0f);

        mLevel.AddSimpleConstraintX(levelWidth, null, FNode.Sides.Left, FNode.Sides.Left, 20f,
            FNode.ScaleControls.Uniform);
        mLevel.AddSimpleConstraintY(levelWidth, null, FNode.Sides.CenterY, FNode.Sides.CenterY, 0f,
            FNode.ScaleControls.Uniform);
        mBackground.AddChild(mLevel);
        // The previous visual is stopped and handed back to the visual pool, so a reused slot
        // never keeps the former card's visual.
        if (null != mVisual)
        {
            mVisual.StopAllActions(false);
            FVisualDefinition.ReleaseNode(mVisual);
            mVisual = null;
        }

        if (null == mVisual)
        {
            // Show the Visual
            FVisualInfo visualInfo = card.VisualInfo;
            mVisual = card.ItemType.CreateVisual(null, visualInfo.Size);
            if (null != mVisual)
            {
                // The card's vertical offset is a fraction of the visual size, then shifted down
                // by 20; a YOffset of 0.1 gives 10 - 20 = -10.
                float visualY = visualInfo.YOffset * visualSize;
                visualY -= 20f;

                // The visual's left edge sits 10 units right of the badge's right edge, so it
                // follows wherever the badge is placed.
                mVisual.AddSimpleConstraintX(visualSize, mLevel, FNode.Sides.Right, FNode.Sides.Left, 10f,
                    FNode.ScaleControls.Uniform);
                mVisual.AddSimpleConstraintY(visualSize, null, FNode.Sides.CenterY, FNode.Sides.CenterY, visualY,
                    FNode.ScaleControls.Uniform);
                mBackground.AddChild(mVisual);
            }
        }


        if (null == mName)
        {
            mName = new FLabel(FHUD.DefaultFontStyle, string.Empty, 32f, true, FLabel.cMinPointSize);
            mName.Color = Color.black;
            mName.Justify(FNode.Sides.Left, FNode.Sides.CenterY);
        }

        string userName = ambassador.Player.UserName;
        // A missing or empty user name falls back to the localized "Anonymous" text.
        if (string.IsNullOrEmpty(userName))
        {
            userName = FLoc.GetString("Anonymous", false);
        }

        mName.Text = userName;
        // The name is anchored to the background's right edge with a 10-unit inset, filling the
        // width computed above.
        mName.AddSimpleConstraintX(nameWidth, null, FNode.Sides.Right, FNode.Sides.Right, -10f,
            FNode.ScaleControls.Uniform);
        mName.AddSimpleConstraintY(size.y, null, FNode.Sides.CenterY, FNode.Sides.CenterY, 0f,
            FNode.ScaleControls.Uniform);
        mBackground.AddChild(mName);


        // Layout runs once, after every child has its constraints.
        HandleResize();

        return true;
    }

    protected void HandleSlotButton(FUIButton button, FTouch touch)
    {
        if (null != mSelectedAmbassadorEvent)
        {
            mSelectedAmbassadorEvent(mAmbassador);
        }

        // The picker page closes even when no callback was set.
        FApp.HUD.PagePickAmbassador.Close();
    }
}
