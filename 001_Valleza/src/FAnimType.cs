/// <summary>
/// The animation types every anim def may hold, by ID; FAnimDefManager gives further names the
/// IDs after these.
/// </summary>
public static class FAnimType
{
    public const int InitPlay = 0;

    public static readonly string[] Names = { "InitPlay", "Idle", "Walk", "Run", "Attack", "Death", "Birth" };
}
