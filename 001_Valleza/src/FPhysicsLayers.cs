/// <summary>
/// The engine layers the game puts its objects on.
/// </summary>
public static class FPhysicsLayers
{
    public const int UIIndex = 5;
}
