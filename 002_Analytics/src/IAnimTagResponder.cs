/// <summary>
/// Receives animation events: one tag at a time, plus loop and end notices identified by an integer
/// action ID.
/// </summary>
public interface IAnimTagResponder
{
	void FireTag(FAnimTag tag);
	void FireLoopTag(int actionID);
	void FireEndTag(int actionID);
}
