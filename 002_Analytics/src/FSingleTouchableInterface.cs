/// <summary>
/// Something that can take the first finger's touch: the first, by priority, to accept its Began
/// keeps it until it ends.
/// </summary>
public interface FSingleTouchableInterface
{
	int TouchPriority { get; }
	FNode SingleTouchableNode { get; }
	bool WantAdditionalTouches { get; }

	bool HandleSingleTouchBegan(FTouch touch);
	void HandleSingleTouchMoved(FTouch touch);
	void HandleSingleTouchEnded(FTouch touch);
	void HandleSingleTouchCanceled(FTouch touch);
	void HandleAdditionalTouch(FTouch touch);
}
