/*
 * Accumulates timing samples for one measurement: AddElapsed records each sample into lifetime and
 * current-frame totals, and FrameEnd, called once per frame, folds that frame into per-frame
 * history buffers and into the sliding-window sums each FPerfInterval keeps, then zeroes the
 * current-frame counters.
 */
using System.Collections.Generic;

public class FPerfEntry
{
    public string Name { get; set; }
    public bool InEvent { get; set; }
    public long TotalTicks { get; set; }
    public long CurrentFrameTicks { get; set; }
    public long OverallMaxTicks { get; set; }
    public long CurrentFrameMaxTicks { get; set; }
    public int TotalCalls { get; set; }
    public int CurrentFrameCalls { get; set; }

    /// <summary>
    /// History depth matches the largest interval window, so that interval can still read back its
    /// oldest frame.
    /// </summary>
    public const int cFrameHistory = 1000;

    protected CircularBuffer<long> mFrameTicks;
    protected CircularBuffer<long> mFrameCalls;
    protected CircularBuffer<long> mFrameMaxTicks;
    protected CircularBuffer<long> mFrameLengths;

    protected List<FPerfInterval> mIntervals;
    public List<FPerfInterval> Intervals { get { return mIntervals; } }

    public FPerfEntry()
    {
        mFrameTicks = new CircularBuffer<long>(cFrameHistory, true);
        mFrameCalls = new CircularBuffer<long>(cFrameHistory, true);
        mFrameMaxTicks = new CircularBuffer<long>(cFrameHistory, true);
        mFrameLengths = new CircularBuffer<long>(cFrameHistory, true);
        // Two windows are tracked: the last 100 frames and the last cFrameHistory frames.
        mIntervals = new List<FPerfInterval>()
        {
            new FPerfInterval(100),
            new FPerfInterval(cFrameHistory),
        };
    }

    public void AddElapsed(long elapsedTicks)
    {
        TotalTicks += elapsedTicks;
        CurrentFrameTicks += elapsedTicks;
        OverallMaxTicks = System.Math.Max(OverallMaxTicks, elapsedTicks);
        CurrentFrameMaxTicks = System.Math.Max(CurrentFrameMaxTicks, elapsedTicks);
        ++TotalCalls;
        ++CurrentFrameCalls;
    }

    public void FrameEnd(long frameTicks)
    {
        foreach (FPerfInterval interval in mIntervals)
        {
            int frameCount = interval.MaxFrameCount;
            // FrameCount grows until it reaches the window size, e.g. 1, 2, … 100 for the
            // 100-frame interval, then stays there.
            if (interval.FrameCount < frameCount)
            {
                interval.FrameCount++;
            }

            // Size counts only earlier frames because the Puts below run after this loop, so
            // backing off starts once the window is already full.
            if (mFrameTicks.Size >= frameCount)
            {
                // Backoff the oldest frame in the range

                interval.TotalFrameLengthTicks -= mFrameLengths.Peek(frameCount);
                interval.TotalTicks -= mFrameTicks.Peek(frameCount);
                interval.TotalCalls -= mFrameCalls.Peek(frameCount);
                // If the frame leaving the window held the maximum, rebuild it from the current
                // frame and the remaining stored frames.
                if (interval.MaxTicks == mFrameMaxTicks.Peek(frameCount))
                {
                    interval.MaxTicks = CurrentFrameMaxTicks;
                    for (int j=frameCount - 1; j >= 1; --j)
                    {
                        interval.MaxTicks = System.Math.Max(interval.MaxTicks, mFrameMaxTicks.Peek(j));
                    }
                }
            }

            interval.TotalFrameLengthTicks += frameTicks;
            interval.TotalCalls += CurrentFrameCalls;
            interval.TotalTicks += CurrentFrameTicks;
            interval.MaxTicks = System.Math.Max(interval.MaxTicks, CurrentFrameMaxTicks);
        }

        mFrameLengths.Put(frameTicks);
        mFrameTicks.Put(CurrentFrameTicks);
        mFrameCalls.Put(CurrentFrameCalls);
        mFrameMaxTicks.Put(CurrentFrameMaxTicks);

        // Reset so the next frame's AddElapsed calls start from zero.
        CurrentFrameTicks = 0;
        CurrentFrameCalls = 0;
        CurrentFrameMaxTicks = 0;
    }

    public void Log()
    {
        foreach (FPerfInterval interval in Intervals)
        {
        }
    }
}
