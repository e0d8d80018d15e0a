/// <summary>
/// Something whose disposal FDelayedDestroyQueue puts off to the main thread's next frame.
/// </summary>
public interface IDelayedDispose {
	void DelayedDispose ();
}
