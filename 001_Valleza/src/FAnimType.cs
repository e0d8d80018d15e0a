/// <summary>
/// The animation types every anim def may hold, by ID; FAnimDefManager gives further names the
/// IDs after these.
/// </summary>
public static class FAnimType
{
    public const int InitPlay = 0;
    public const int Idle = 1;
    public const int Walk = 2;
    public const int Run = 3;
    public const int Attack = 4;
    public const int Death = 5;
    public const int Birth = 6;

    public static readonly string[] Names = { "InitPlay", "Idle", "Walk", "Run", "Attack", "Death", "Birth" };
}
