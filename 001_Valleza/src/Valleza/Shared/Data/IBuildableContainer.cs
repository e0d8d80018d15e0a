namespace Valleza.Shared.Data
{
    /// <summary>
    /// Something that holds a building of a buildable type at a level, which may be being built.
    /// </summary>
    public interface IBuildableContainer
    {
        string AggregateBuildableType { get; }
        int BuildableLevel { get; }
        bool IsBuilding { get; }
        bool IsUnderConstruction { get; }
    }
}
