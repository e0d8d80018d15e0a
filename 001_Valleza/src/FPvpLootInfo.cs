/// <summary>
/// The loot taken in a raid, which the game-over page is handed with its rewards.
/// </summary>
public class FPvpLootInfo
{
}
