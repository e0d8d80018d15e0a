using UnityEngine;

/// <summary>
/// Helper "extensions" to the Transform class
/// </summary>
public static class FTransformExtensions
{
    /// <summary>
    /// Add an attachemnt to us, preserving local position, rotation, and scale, but 
    /// optionally maintaining the world-space rotation
    /// </summary>
    public static void AddAttachment(this Transform xform, Transform attachment, bool maintainWorldSpaceRotation)
    {
        // Captured before reparenting because setting parent keeps the world pose and recomputes
        // these local values.
        Vector3 localPosition = attachment.localPosition;
        Vector3 localScale = attachment.localScale;
        Quaternion localRotation = attachment.localRotation;
        // Reapplying the stored locals afterwards puts the attachment at the same offset from its
        // new parent as it had from the old one.
        attachment.parent = xform;
        attachment.localPosition = localPosition;
        attachment.localScale = localScale;
        // When true, the rotation Unity kept while reparenting stays, so the world rotation does
        // not change.
        if (maintainWorldSpaceRotation == false)
        {
            attachment.localRotation = localRotation;
        }
    }

    /// <summary>
    /// Add an attachemnt to us, preserving local position, rotation, and scale
    /// </summary>
    public static void AddAttachment(this Transform xform, Transform attachment)
    {
        xform.AddAttachment(attachment, false);
    }

    /// <summary>
    /// Add an attachemnt to us, preserving local position, rotation, and scale
    /// </summary>
    public static void AddAttachment(this Transform xform, GameObject attachment)
    {
        xform.AddAttachment(attachment.transform);
    }
}
