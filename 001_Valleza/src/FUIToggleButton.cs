/*
 * Adds a two-state foreground to the button: the regular foreground shows while checked and a
 * second sprite shows while unchecked. The state starts checked and flips on each touch release
 * while enabled. Every change of state goes through SetToggleVisibility. Press and release
 * feedback also tweens the unchecked sprite, and TweenToNormal cancels running tweens before
 * easing back. The SetText variants re-constrain the label to one side of the button.
 */
using UnityEngine;

public class FUIToggleButton : FUIButton
{
    /// <summary>
    /// Shown only while unchecked; created on the first SetForegroundUnchecked call and reused
    /// after that.
    /// </summary>
    protected FSlicedSprite mForegroundUnchecked;
    protected bool mChecked;

    public FUIToggleButton()
        : this(string.Empty)
    {
    }

    public FUIToggleButton(string name)
        : base(name)
    {
        // A new toggle is checked, so the regular foreground is the one shown once sprites are
        // set.
        mChecked = true;
    }

    public bool Checked
    {
        get
        {
            return mChecked;
        }

        set
        {
            mChecked = value;

            SetToggleVisibility();
        }
    }

    /// <summary>
    /// Sizes the label to its measured text, plus 5 in height. Left and Right attach it beside the
    /// button, shifted by offset, and center it vertically; Top and Bottom center it horizontally
    /// and shift it by offset vertically. Any other Sides value adds no label constraints here.
    /// </summary>
    public void SetText(string text, string font, float pointSize, Sides side, float offset = 0.0f)
    {
        base.SetText(text, font, pointSize, 14f);

        if (side == Sides.Left)
        {
            mLabel.AddSimpleConstraintX(mLabel.TextWidth, this, side, Sides.Right, offset, ScaleControls.WidthScale);
            mLabel.AddSimpleConstraintY(mLabel.TextHeight + 5f, this, Sides.Middle, Sides.Middle, 0.0f, ScaleControls.WidthScale);
        }

        if (side == Sides.Right)
        {
            mLabel.AddSimpleConstraintX(mLabel.TextWidth, this, side, Sides.Left, offset, ScaleControls.WidthScale);
            mLabel.AddSimpleConstraintY(mLabel.TextHeight + 5f, this, Sides.Middle, Sides.Middle, 0.0f, ScaleControls.WidthScale);
        }
        else if (side == Sides.Top)
        {
            mLabel.AddSimpleConstraintX(mLabel.TextWidth, this, Sides.Center, Sides.Center, 0.0f, ScaleControls.WidthScale);
            mLabel.AddSimpleConstraintY(mLabel.TextHeight + 5f, this, side, Sides.Bottom, offset, ScaleControls.WidthScale);
        }
        else if (side == Sides.Bottom)
        {
            mLabel.AddSimpleConstraintX(mLabel.TextWidth, this, Sides.Center, Sides.Center, 0.0f, ScaleControls.WidthScale);
            mLabel.AddSimpleConstraintY(mLabel.TextHeight + 5f, this, side, Sides.Top, offset, ScaleControls.WidthScale);
        }
    }

    /// <summary>
    /// Same placement as the overload above, but the label box is constraintSize (height plus 5)
    /// instead of the measured text size.
    /// </summary>
    public void SetText(string text, string font, float pointSize, Sides side, Vector2 constraintSize, float offset = 0.0f)
    {
        base.SetText(text, font, pointSize, 14f);

        if (side == Sides.Left)
        {
            mLabel.AddSimpleConstraintX(constraintSize.x, this, side, Sides.Right, offset, ScaleControls.WidthScale);
            mLabel.AddSimpleConstraintY(constraintSize.y + 5f, this, Sides.Middle, Sides.Middle, 0.0f, ScaleControls.WidthScale);
        }

        if (side == Sides.Right)
        {
            mLabel.AddSimpleConstraintX(constraintSize.x, this, side, Sides.Left, offset, ScaleControls.WidthScale);
            mLabel.AddSimpleConstraintY(constraintSize.y + 5f, this, Sides.Middle, Sides.Middle, 0.0f, ScaleControls.WidthScale);
        }
        else if (side == Sides.Top)
        {
            mLabel.AddSimpleConstraintX(constraintSize.x, this, Sides.Center, Sides.Center, 0.0f, ScaleControls.WidthScale);
            mLabel.AddSimpleConstraintY(constraintSize.y + 5f, this, side, Sides.Bottom, offset, ScaleControls.WidthScale);
        }
        else if (side == Sides.Bottom)
        {
            mLabel.AddSimpleConstraintX(constraintSize.x, this, Sides.Center, Sides.Center, 0.0f, ScaleControls.WidthScale);
            mLabel.AddSimpleConstraintY(constraintSize.y + 5f, this, side, Sides.Top, offset, ScaleControls.WidthScale);
        }
    }

    public void SetTextColor(Color col)
    {
        mLabel.Color = col;
    }

    /// <summary>
    /// Width and height of -1 keep the sprite's own size, because only positive values are applied
    /// below; the -1 border is passed through as given.
    /// </summary>
    public void SetForegroundUnchecked(string foreground)
    {
        SetForegroundUnchecked(foreground, -1f, -1f, -1f);
    }

    public void SetForegroundUnchecked(string foreground, float size, float borderSize)
    {
        SetForegroundUnchecked(foreground, size, size, borderSize);
    }

    public void SetForegroundUnchecked(string foreground, float size)
    {
        SetForegroundUnchecked(foreground, size, size, -1f);
    }

    /// <summary>
    /// Does nothing for a null or empty name. A later call swaps the image in place and skips
    /// AddChild, so the sprite is never added twice.
    /// </summary>
    public void SetForegroundUnchecked(string foreground, float width, float height, float borderSize)
    {
        if (!string.IsNullOrEmpty(foreground))
        {
            bool addChild = true;

            if (mForegroundUnchecked == null)
            {
                mForegroundUnchecked = new FSlicedSprite(foreground, borderSize);
            }
            else
            {
                mForegroundUnchecked.SetSprite(foreground, borderSize);
                addChild = false;
            }

            if (width > 0.0f)
            {
                mForegroundUnchecked.Width = width;
            }

            if (height > 0.0f)
            {
                mForegroundUnchecked.Height = height;
            }

            mForegroundUnchecked.Color = ForegroundColorNormal;

            if (addChild) AddChild(mForegroundUnchecked);

            // Without a background the collider takes the unchecked sprite's size, so it still has
            // a touch area.
            if (mBackground == null)
            {
                mCollider.SetSize(mForegroundUnchecked.Width, mForegroundUnchecked.Height);
            }

            // Refreshes visibility, so a newly added sprite does not show alongside the checked
            // foreground.
            SetToggleVisibility();
        }
    }

    /// <summary>
    /// When both foregrounds exist exactly one is visible; when only one exists it is shown or
    /// hidden by the state.
    /// </summary>
    public void SetToggleVisibility()
    {
        if (mChecked)
        {
            if (mForeground != null) mForeground.Visible = true;
            if (mForegroundUnchecked != null) mForegroundUnchecked.Visible = false;
        }
        else
        {
            if (mForeground != null) mForeground.Visible = false;
            if (mForegroundUnchecked != null) mForegroundUnchecked.Visible = true;
        }
    }

    /// <summary>
    /// Keeps both foregrounds the same size, so the button does not change size when it toggles.
    /// </summary>
    public override void SetForegroundSize(float width, float height)
    {
        base.SetForegroundSize(width, height);

        if (mForegroundUnchecked != null)
        {
            mForegroundUnchecked.Width = width;
            mForegroundUnchecked.Height = height;
        }
    }

    /// <summary>
    /// While disabled only CheckHandleDisabled runs and there is no press feedback. Otherwise every
    /// existing layer, the hidden foreground included, tweens to the pressed color and scale, so
    /// both foregrounds stay in step whichever one is shown.
    /// </summary>
    public override void HandleTouchBegin(FUICollider button, FTouch touch)
    {
        if (!mEnabled)
        {
            CheckHandleDisabled(touch);

            return;
        }

        var colBack = new GoTweenConfig().colorProp("Color", BackgroundColorPressed);

        if (mBackground != null)
        {
            Go.to(mBackground, TweenTime, colBack);
            Go.to(mBackground, TweenTime, new GoTweenConfig().floatProp("Scale", ScalePressed));
        }

        if (mBackgroundBorder != null)
        {
            Go.to(mBackgroundBorder, TweenTime, colBack);
            Go.to(mBackgroundBorder, TweenTime, new GoTweenConfig().floatProp("Scale", ScalePressed));
        }

        var colFore = new GoTweenConfig().colorProp("Color", ForegroundColorPressed);

        if (mForeground != null)
        {
            Go.to(mForeground, TweenTime, colFore);
            Go.to(mForeground, TweenTime, new GoTweenConfig().floatProp("Scale", ScalePressed));
        }

        if (mForegroundUnchecked != null)
        {
            Go.to(mForegroundUnchecked, TweenTime, colFore);
            Go.to(mForegroundUnchecked, TweenTime, new GoTweenConfig().floatProp("Scale", ScalePressed));
        }

        CheckHandleTap(touch);
    }

    /// <summary>
    /// The state flips and visibility updates before CheckHandleRelease, so by the time it runs
    /// Checked already reports the new value. A disabled button neither toggles nor reports the
    /// release.
    /// </summary>
    public override void HandleTouchRelease(FUICollider button, FTouch touch)
    {
        if (!mEnabled) return;

        mChecked = !mChecked;

        SetToggleVisibility();

        TweenToNormal();

        CheckHandleRelease(touch);
    }

    /// <summary>
    /// Restores the normal look without toggling.
    /// </summary>
    public override void HandleTouchCancel(FUICollider button, FTouch touch)
    {
        if (!mEnabled) return;

        TweenToNormal();

        CheckHandleCancel(touch);
    }

    /// <summary>
    /// Each layer's running tweens are killed first, so a press tween still in flight cannot keep
    /// pulling color or scale against the return tween.
    /// </summary>
    protected override void TweenToNormal()
    {
        var colBack = new GoTweenConfig().colorProp("Color", BackgroundColorNormal);

        if (mBackground != null)
        {
            Go.killAllTweensWithTarget(mBackground);
            Go.to(mBackground, TweenTime, colBack);
            Go.to(mBackground, TweenTime, new GoTweenConfig().floatProp("Scale", ScaleNormal));
        }

        if (mBackgroundBorder != null)
        {
            Go.killAllTweensWithTarget(mBackgroundBorder);
            Go.to(mBackgroundBorder, TweenTime, colBack);
            Go.to(mBackgroundBorder, TweenTime, new GoTweenConfig().floatProp("Scale", ScaleNormal));
        }

        var colFore = new GoTweenConfig().colorProp("Color", ForegroundColorNormal);

        if (mForeground != null)
        {
            Go.killAllTweensWithTarget(mForeground);
            Go.to(mForeground, TweenTime, colFore);
            Go.to(mForeground, TweenTime, new GoTweenConfig().floatProp("Scale", ScaleNormal));
        }

        if (mForegroundUnchecked != null)
        {
            Go.killAllTweensWithTarget(mForegroundUnchecked);
            Go.to(mForegroundUnchecked, TweenTime, colFore);
            Go.to(mForegroundUnchecked, TweenTime, new GoTweenConfig().floatProp("Scale", ScaleNormal));
        }
    }
}
