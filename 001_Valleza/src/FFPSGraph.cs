/*
 * Draws a rolling frame-time graph on the debug page. Enable creates one persistent graph object
 * on demand and turns it on or off, and PageDebugInit attaches or detaches the line node to match.
 * Update rebuilds the line from the last 100 frame times every frame. The line node only exists
 * once the atlas manager has loaded, so both the page attach and the per-frame rebuild do nothing
 * before then.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class FFPSGraph : MonoBehaviour
{
    /// <summary>
    /// Times are in seconds: frames over 34 ms draw red, frames over 18 ms draw yellow (blue in
    /// color-blind mode), and the rest draw green (white); plotted height is capped at 200 ms.
    /// </summary>
    private const int cFrameHistory = 100;
    private const float cMaxFrameTime = 0.200f;
    private const float cTargetFrameTime = 0.018f;
    private const float cWarningFrameTime = 0.034f;
    private const float cLineWidth = 2.000f;
    private const float cWidth = 400.000f;
    private const float cHeight = 400.000f;

    protected CircularBuffer<float> mFrameTimes = new CircularBuffer<float>(cFrameHistory, true);
    private FLineNode mGraph;
    protected float mLastTime;

    protected static FFPSGraph msFPSGraph;
	
	
    public static FFPSGraph Instance
	{
		get
		{
			return msFPSGraph;
		}
	}
	
    public static void Enable(bool enable)
	{
		if (enable && msFPSGraph == null)
		{
			// Created only once, and later calls reuse the instance and only switch it on or off;
			// DontDestroyOnLoad keeps it across scene loads.
			GameObject gameObject = new GameObject("zzzzzzFPSGraph");
			DontDestroyOnLoad(gameObject);
            gameObject.layer = FPhysicsLayers.UIIndex;

			msFPSGraph = gameObject.AddComponent<FFPSGraph>();
		}
		
		if (msFPSGraph != null)
		{
			msFPSGraph.gameObject.SetActive(enable);

            if (FApp.HUD != null)
            {
                PageDebugInit(FApp.HUD.PageDebug);
            }
		}				
	}

    public static void PageDebugInit(FPageDebug page)
    {
        if (page != null && Instance != null && Instance.Graph != null)
        {
            // Places the graph's origin at the screen's negative half-width and negative
            // half-height.
            Instance.Graph.x = -Futile.Screen.HalfWidth;
            Instance.Graph.y = -Futile.Screen.HalfHeight;

            // Whether the graph is shown follows the object's active state, which Enable sets.
            if (msFPSGraph.gameObject.activeSelf)
            {
                page.AddChild(Instance.Graph);
            }
            else
            {
                page.RemoveChild(Instance.Graph);
            }
        }
    }

    public FLineNode Graph
	{
		get
		{
			return mGraph;
		}
	}
	
	// -- Monobehaviour --
	
	private void Start()
	{		
		StartCoroutine(InitFpsGraphWhenReady());
	}

	private IEnumerator InitFpsGraphWhenReady()
	{
        while (!FApp.AtlasManagerLoaded)
        {
            yield return null;
        }

        mGraph = new FLineNode(cLineWidth);
        // The clock starts only once the graph exists, so the first sample doesn't include the
        // wait for the atlas manager.
        mLastTime = Time.realtimeSinceStartup;
	}
	
	private void Update()
	{
        if (mGraph != null)
        {
            // realtimeSinceStartup is not affected by Time.timeScale, so slowed or paused game
            // time doesn't distort the measurement.
            float frameTime = (Time.realtimeSinceStartup - mLastTime);
            mLastTime = Time.realtimeSinceStartup;

            mFrameTimes.Put(frameTime);

            // Set the position
            float maxFrameTime = 0.00f;
            // Points and colors are rebuilt from scratch each frame, with one color per point in
            // the same order.
            mGraph.Points.Clear();
            mGraph.Colors.Clear();

            // Loop over the frames.
            int ix = 0;
            foreach (float ft in mFrameTimes)
            {
                if (ft > maxFrameTime)
                {
                    maxFrameTime = ft;
                }

                // Normalize and insert
                float normCurrent = Mathf.Min(cMaxFrameTime, ft);
                // Samples are spaced 4 pixels apart on x, so 100 samples span 396 pixels. y is the
                // frame time times 2000 after capping at 0.2 s, so the top is 400; for example, a
                // 16 ms frame sits at y 32.
                mGraph.Points.Add(new Vector2(ix * 4.0f, normCurrent * 2000.0f));
                ix++;

                // Set the color
                if (ft > cWarningFrameTime)
                {
                    mGraph.Colors.Add(Color.red);
                }
                else if (ft > cTargetFrameTime)
                {
                    if (FConfig.ColorBlindFPSGraph)
                    {
                        mGraph.Colors.Add(Color.blue);
                    }
                    else
                    {
                        mGraph.Colors.Add(Color.yellow);
                    }
                    
                }
                else
                {
                    if (FConfig.ColorBlindFPSGraph)
                    {
                        mGraph.Colors.Add(Color.white);
                    }
                    else
                    {
                        mGraph.Colors.Add(Color.green);
                    }
                }
            }

            // Invalidate it to force a rebuild.
            mGraph.Invalidate();
        }
    }
}
