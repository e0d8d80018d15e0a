/// <summary>
/// The engine layers the game puts its objects on.
/// </summary>
public static class FPhysicsLayers
{
    public const int DefaultIndex = 0;
    public const int UIIndex = 5;
}
