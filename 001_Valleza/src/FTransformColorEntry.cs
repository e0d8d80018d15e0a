using UnityEngine;

/// <summary>
/// A colour for one of the three transform colour channels of a GO tree's materials, on the
/// objects under the root (the whole tree when it is null).
/// </summary>
public class FTransformColorEntry
{
    public int TransformIndex { get; protected set; }
    public Color TransformColor { get; protected set; }
    public GameObject Root { get; protected set; }

    public FTransformColorEntry(int transformIndex, Color transformColor, GameObject root)
    {
        TransformIndex = transformIndex;
        TransformColor = transformColor;
        Root = root;
    }
}
