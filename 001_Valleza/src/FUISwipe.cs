/*
 * Plays a one-shot flame streak between two points and then detaches itself. Start sizes this node
 * to the path length and thickness, attaches it to the parent, and stacks one to three sliced
 * sprites chosen by style. It then schedules all their tweens on one GoTweenFlow that starts at
 * once. For each style exactly one tween carries OnSwipeComplete, which removes the node and
 * raises CompleteEvent, so listeners should subscribe before calling Start.
 */
using UnityEngine;

public class FUISwipe : FNode
{
    public FUISwipe(string nameString = "")
        : base(nameString)
    {
    }

    /// <summary>
    /// Raised once per completed swipe, after the node has already left its container.
    /// </summary>
    public event System.Action CompleteEvent;

    public Styles Style { get; set; }

    /// <summary>
    /// Thickness is half the world tile width and the duration is 0.5 seconds.
    /// </summary>
    public bool Start(FNode parent, Vector2 startPosition, Vector2 endPosition, Styles style)
    {
        return Start(
            parent,
            startPosition,
            endPosition,
            FApp.World.TileSize.x / 2f,
            style,
            0.5f);
    }

    /// <summary>
    /// Returns false only when style matches none of the four cases. By then the node is already
    /// constrained and added to parent, but no tweens exist, so CompleteEvent never fires for that
    /// call.
    /// </summary>
    public bool Start(FNode parent, Vector2 startPosition, Vector2 endPosition, float thickness, Styles style, float duration)
    {
        var horizontal = true;
        var forward = true;

        // The path counts as horizontal unless the x distance is under one unit. In the vertical
        // case pathSize is start.y minus end.y, so it keeps its sign, and the whole node is
        // rotated 90 degrees later instead of the sprites being flipped.
        var pathSize = Mathf.Abs(endPosition.x - startPosition.x);

        var toPosition = new Vector2(pathSize, 0f);
        var fromAnchor = 0f;
        var toAnchor = 1f;

        if (pathSize < 1f)
        {
            pathSize = startPosition.y - endPosition.y;
            toPosition = new Vector2(pathSize, 0f);

            horizontal = false;
        }
        else if (endPosition.x < startPosition.x)
        {
            toPosition = new Vector2(-pathSize, 0f);

            forward = false;
        }

        // This node and every sprite get the same box: pathSize along local x and thickness along
        // local y, centered, with no reference node.
        base.AddSimpleConstraintX(
            pathSize,
            null,
            Sides.Center,
            Sides.Center,
            0f,
            ScaleControls.WidthScale);

        base.AddSimpleConstraintY(
            thickness,
            null,
            Sides.Middle,
            Sides.Middle,
            0f,
            ScaleControls.WidthScale);

        parent.AddChild(this);

        FSlicedSprite swipe = null;

        switch (style)
        {
            case Styles.Match3:

                swipe = new FSlicedSprite("Flame01.png", 1f);

                break;

            case Styles.Match4:

                swipe = new FSlicedSprite("Flame02.png", 1f);

                break;

            case Styles.Match5:

                swipe = new FSlicedSprite("Flame03.png", 1f);

                break;

            case Styles.Hand:

                swipe = new FSlicedSprite("WhiteBlock.png", 1f);

                break;
        }

        if (swipe == null)
        {
            return false;
        }

        swipe.AddSimpleConstraintX(
            pathSize,
            null,
            Sides.Center,
            Sides.Center,
            0f,
            ScaleControls.WidthScale);

        swipe.AddSimpleConstraintY(
            thickness,
            null,
            Sides.Middle,
            Sides.Middle,
            0f,
            ScaleControls.WidthScale);

        if (!forward)
        {
            swipe.Rotation = 180f;
        }

        this.AddChild(swipe);

        FSlicedSprite lightning = null;

        // Match4 and Match5 add a lightning layer; only Match5 also adds a yellow-tinted sparkle
        // layer.
        if (style == Styles.Match4 || style == Styles.Match5)
        {
            if (style == Styles.Match4)
            {
                lightning = new FSlicedSprite("FlameLightning02.png", 1f);
            }
            else
            {
                lightning = new FSlicedSprite("FlameLightning03.png", 1f);
            }

            lightning.AddSimpleConstraintX(
                pathSize,
                null,
                Sides.Center,
                Sides.Center,
                0f,
                ScaleControls.WidthScale);

            lightning.AddSimpleConstraintY(
                thickness,
                null,
                Sides.Middle,
                Sides.Middle,
                0f,
                ScaleControls.WidthScale);

            if (!forward)
            {
                lightning.Rotation = 180f;
            }

            this.AddChild(lightning);
        }

        FSlicedSprite sparkles = null;

        if (style == Styles.Match5)
        {
            sparkles = new FSlicedSprite("FlameSparkles01.png", 1f);
            sparkles.Color = Color.yellow;

            sparkles.AddSimpleConstraintX(
                pathSize,
                null,
                Sides.Center,
                Sides.Center,
                0f,
                ScaleControls.WidthScale);

            sparkles.AddSimpleConstraintY(
                thickness,
                null,
                Sides.Middle,
                Sides.Middle,
                0f,
                ScaleControls.WidthScale);

            if (!forward)
            {
                sparkles.Rotation = 180f;
            }

            this.AddChild(sparkles);
        }

        this.HandleResize();

        var flow = new GoTweenFlow();

        // create all the sequences needed
        swipe.Alpha = 0f;
        // The flame starts invisible, zero width and anchored at its leading edge on the node
        // origin, so growing ScaleX extends it out from the start point.
        swipe.ScaleX = 0f;
        swipe.AnchorX = fromAnchor;
        swipe.Position = Vector2.zero;

        var swipeFadeIn = new GoTween(swipe, duration / 5f, new GoTweenConfig().floatProp("Alpha", 1f, false));

        var swipeStartExpand = new GoTween(swipe, duration / 2f, new GoTweenConfig().floatProp("ScaleX", 1f, false));

        // A near-instant jump at the halfway mark. Moving to toPosition while AnchorX goes from 0
        // to 1 leaves the full-width sprite where it was but pins its far edge. The shrink that
        // follows then collapses it toward the end point.
        var swipeMove = new GoTween(swipe, 0.0001f, new GoTweenConfig().vector2Prop("Position", toPosition, false).floatProp("AnchorX", toAnchor, false));

        var swipeEndShrink = new GoTween(swipe, duration / 2f, new GoTweenConfig().floatProp("ScaleX", 0.2f, false));

        GoTween swipeFadeOut;

        if (style == Styles.Match3 || style == Styles.Hand)
        {
            swipeFadeOut = new GoTween(swipe, duration / 4f, new GoTweenConfig().floatProp("Alpha", 0f, false).onComplete(OnSwipeComplete));
        }
        else
        {
            swipeFadeOut = new GoTween(swipe, duration / 4f, new GoTweenConfig().floatProp("Alpha", 0f, false));
        }

        // With the default duration 0.5: fade in 0 to 0.1 s, expand 0 to 0.25 s, jump and shrink
        // to 0.2 width 0.25 to 0.5 s, fade out 0.375 to 0.5 s.
        flow.insert(0f, swipeFadeIn);
        flow.insert(0f, swipeStartExpand);
        flow.insert(duration / 2f, swipeMove);
        flow.insert(duration / 2f, swipeEndShrink);
        flow.insert(duration * 0.75f, swipeFadeOut);

        if (lightning != null)
        {
            // Lightning has no fade-in and shrinks to zero width rather than 0.2.
            lightning.ScaleX = 0f;
            lightning.AnchorX = fromAnchor;
            lightning.Position = Vector2.zero;

            var lightningStartExpand = new GoTween(lightning, duration / 2f, new GoTweenConfig().floatProp("ScaleX", 1f, false));

            var lightningMove = new GoTween(lightning, 0.0001f, new GoTweenConfig().vector2Prop("Position", toPosition, false).floatProp("AnchorX", toAnchor, false));

            var lightningEndShrink = new GoTween(lightning, duration / 2f, new GoTweenConfig().floatProp("ScaleX", 0f, false));

            GoTween lightningFadeOut;

            // In Match4 the lightning fade-out, which ends at the full duration, completes the
            // swipe.
            if (sparkles == null)
            {
                lightningFadeOut = new GoTween(lightning, duration / 4f, new GoTweenConfig().floatProp("Alpha", 0f, false).onComplete(OnSwipeComplete));
            }
            else
            {
                lightningFadeOut = new GoTween(lightning, duration / 4f, new GoTweenConfig().floatProp("Alpha", 0f, false));
            }

            flow.insert(0f, lightningStartExpand);
            flow.insert(duration / 2f, lightningMove);
            flow.insert(duration / 2f, lightningEndShrink);
            flow.insert(duration * 0.75f, lightningFadeOut);
        }

        if (sparkles != null)
        {
            sparkles.AnchorX = fromAnchor;
            sparkles.Alpha = 0f;
            sparkles.Position = Vector2.zero;

            var sparklesFade = new GoTween(sparkles, duration / 2f, new GoTweenConfig().floatProp("Alpha", 1f, false));

            // Sparkles fade out after the full duration, so a Match5 swipe completes at 1.25 times
            // duration, 0.625 s with the default.
            var sparklesFadeOut = new GoTween(sparkles, duration / 4f, new GoTweenConfig().floatProp("Alpha", 0f, false).onComplete(OnSwipeComplete));

            flow.insert(duration / 2f, sparklesFade);
            flow.insert(duration, sparklesFadeOut);
        }

        flow.play();

        // Set on this node after play, so the whole group, laid out along local x, is turned for
        // vertical paths and moved to the start point.
        if (!horizontal)
        {
            this.Rotation = 90f;
        }

        this.Position = startPosition;

        return true;
    }

    protected void OnSwipeComplete(AbstractGoTween tween)
    {
        this.RemoveFromContainer();

        if (this.CompleteEvent != null)
        {
            this.CompleteEvent();
        }
    }

    public enum Styles
    {
        Match3 = 0, Match4, Match5, Hand
    }
}
