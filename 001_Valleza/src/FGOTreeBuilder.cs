/// <summary>
/// A GO tree recipe: the method that, run for an item, issues the FGOTreeManager commands that
/// build its object.
/// </summary>
public class FGOTreeBuilder
{
    public delegate void BuildMethodDelegate(FUnit item);

    public BuildMethodDelegate BuildMethod { get; protected set; }

    public FGOTreeBuilder(BuildMethodDelegate buildMethod)
    {
        BuildMethod = buildMethod;
    }
}
