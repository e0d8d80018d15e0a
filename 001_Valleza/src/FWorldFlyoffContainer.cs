/*
 * Wraps a content node in a screen-space node that stays over a fixed world point. Create makes a
 * new MainNode and puts the content under it. Each Update then moves MainNode to the world's
 * screen projection of the anchor, and does nothing while there is no world.
 */
using UnityEngine;

public class FWorldFlyoffContainer
{
    public FWorldFlyoffContainer()
    {
    }

    public FNode MainNode { get; set; }
    public FNode ContentNode { get; set; }
    public Vector3 WorldAnchorPosition { get; set; }
    public bool Complete { get; set; }

	public void Create(Vector3 worldAnchorPosition, FNode content)
	{
        WorldAnchorPosition = worldAnchorPosition;
        Complete = false;

        MainNode = new FNode("WorldFlyoffContainer");
        MainNode.Position = Vector3.zero;
        MainNode.AddChild(content);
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
