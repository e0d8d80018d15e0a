/// <summary>
/// A material of a GO tree to swap for another when the tree is built.
/// </summary>
public class FReplaceMaterialEntry
{
    public string OldMaterial { get; protected set; }
    public string NewMaterial { get; protected set; }

    public FReplaceMaterialEntry(string oldMaterial, string newMaterial)
    {
        OldMaterial = oldMaterial;
        NewMaterial = newMaterial;
    }
}
