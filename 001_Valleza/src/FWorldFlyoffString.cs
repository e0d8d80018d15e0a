/*
 * Builds an animated floating label, with an optional tinted icon, that stays over a world point.
 * Create puts the icon and text in a container that starts at zero scale. One action sequence pops
 * the container in, bounces it and moves it to the end position. A second sequence fades and
 * shrinks it after a delay. Each sequence sets Complete when it finishes. Update must run every
 * frame to keep MainNode over the anchor on screen.
 */
using UnityEngine;

public class FWorldFlyoffString
{
    public FWorldFlyoffString()
    {
    }

    public FNode MainNode { get; set; }
    public Vector3 WorldAnchorPosition { get; set; }
    public bool Complete { get; set; }

    /// <summary>
    /// Create a node that flies the specified text to the specified position.
    /// </summary>
	public void Create(Vector3 worldAnchorPosition, string font, float fontSize, float fontScalar, string text, Color color, Vector2 startPosition, Vector2 endPosition, string icon, Color iconColor)
	{
        WorldAnchorPosition = worldAnchorPosition;
        Complete = false;

        MainNode = new FNode("WorldFlyoffString");

        FNode iconTextContainer = new FNode();
        iconTextContainer.AddSimpleConstraint(48.0f, 48.0f);

        // Icon.
        if (FUtil.Valid(icon))
        {
            FSprite iconSprite = new FSprite(icon);
            if (iconSprite != null)
            {
                iconSprite.Color = iconColor;
                iconSprite.AddSimpleConstraint(48.0f, 48.0f);
                iconTextContainer.AddChild(iconSprite);
            }
        }

        // Text.
        FLabel label = new FLabel(font, text, fontSize, true);
        if (label != null)
        {
            label.Color = color;
            label.AddSimpleConstraint(96.0f, 96.0f);
            iconTextContainer.AddChild(label);
        }

        iconTextContainer.Position = startPosition;
        MainNode.AddChild(iconTextContainer);

        // Scale and move.
        iconTextContainer.Scale = 0.0f;

        // Timing: 0.1 s overshoot to 1.2 × fontScalar, 0.1 s settle to fontScalar, then 1.0 s to
        // endPosition, so 1.2 s in all before HandleExpandDone runs.
        FNodeActionSequence action = new FNodeActionSequence(
            new FNodeActionTweenPropertyToFloat(0.1f, "Scale", 1.2f * fontScalar, GoEaseType.BackOut),
            new FNodeActionTweenPropertyToFloat(0.1f, "Scale", 1.0f * fontScalar, GoEaseType.BackOut),
            new FNodeActionTweenPropertyToVector2(1.0f, "Position", endPosition, GoEaseType.BackOut),
            new FNodeActionCallMethod(HandleExpandDone, true));
        iconTextContainer.AddAction(action);

        // Waits 0.8 s, then runs the two grouped 0.4 s tweens (alpha to zero, scale to 0.7 ×
        // fontScalar), also 1.2 s in all before HandleShrinkDone.
        action = new FNodeActionSequence(
            new FNodeActionDelay(0.8f),
            new FNodeActionSpawn(new FNodeActionTweenPropertyToFloat(0.4f, "Alpha", 0.0f, GoEaseType.BackOut),
                                 new FNodeActionTweenPropertyToFloat(0.4f, "Scale", 0.7f * fontScalar, GoEaseType.BackOut)),
            new FNodeActionCallMethod(HandleShrinkDone, true));
        iconTextContainer.AddAction(action);
	}

    /// <summary>
    /// Both completion handlers set the same flag, so Complete cannot tell which sequence ended.
    /// </summary>
    void HandleExpandDone()
    {
        Complete = true;
    }

    void HandleShrinkDone()
    {
        Complete = true;
    }

    public void Update()
    {
        UpdateMainNodePosition();
    }

    protected void UpdateMainNodePosition()
    {
        if (FApp.World == null)
        {
            return;
        }

        MainNode.Position = FApp.World.GetScreenPosition(WorldAnchorPosition);
    }
}
