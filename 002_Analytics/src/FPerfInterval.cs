/// <summary>
/// Rolling sums of an FPerfEntry over its last MaxFrameCount frames.
/// </summary>
public class FPerfInterval {
	public int MaxFrameCount { get; protected set; }
	public int FrameCount { get; set; }
	public long TotalTicks { get; set; }
	public long TotalCalls { get; set; }
	public long TotalFrameLengthTicks { get; set; }
	public long MaxTicks { get; set; }

	public FPerfInterval (int maxFrameCount) {
		MaxFrameCount = maxFrameCount;
	}
}
