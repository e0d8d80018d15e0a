/// <summary>
/// A texture of a GO tree to swap for another when the tree is built.
/// </summary>
public class FReplaceTextureEntry
{
    public string OldTexture { get; protected set; }
    public string NewTexture { get; protected set; }

    public FReplaceTextureEntry(string oldTexture, string newTexture)
    {
        OldTexture = oldTexture;
        NewTexture = newTexture;
    }
}
