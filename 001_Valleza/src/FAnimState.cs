/// <summary>
/// An animation as it plays: its entry, the action it plays for, how far it is, at what speed,
/// and the next of its tags to fire.
/// </summary>
public class FAnimState
{
    public FAnimEntry Entry { get; protected set; }
    public int ActionID { get; set; }
    public float Time { get; set; }
    public float Speed { get; set; }
    public int NextTag { get; set; }
    public bool Finished { get; set; }

    /// <summary>
    /// How long a pass of the animation takes at its speed.
    /// </summary>
    public float Duration
    {
        get { return Speed > FUtil.Epsilon ? Entry.Length / Speed : 0f; }
    }

    public FAnimState(FAnimEntry entry, int actionID, float speed)
    {
        Entry = entry;
        ActionID = actionID;
        Speed = speed;
    }
}
