using System;
using UnityEngine;

/// <summary>
/// The node framework's component: it holds the screen, the stage, the atlases and fonts and the
/// touch manager, and each frame hands the touches on, signals the update, then redraws the stage.
/// </summary>
public class Futile : MonoBehaviour
{
	public static Futile Instance;
	public static FScreen Screen;
	public static FStage stage;
	public static FAtlasManager AtlasManager;
	public static FTouchManager TouchManager;
	public static float DisplayScale = 1;
	public static bool IsCameraClearing = true;

	public event Action SignalUpdate;

	/// <summary>Sets up the screen, the device's pixels seen at the display scale, and a new stage.</summary>
	public void Init(float displayScale)
	{
		Instance = this;
		DisplayScale = displayScale;
		Screen = new FScreen(UnityEngine.Screen.width, UnityEngine.Screen.height, displayScale);
		AtlasManager = new FAtlasManager();
		TouchManager = new FTouchManager();
		stage = new FStage();
	}

	/// <summary>Whether the camera clears the screen before the stage is drawn; the renderer reads it.</summary>
	public static void EnableCameraClearing(bool enable)
	{
		IsCameraClearing = enable;
	}

	void Update()
	{
		TouchManager.Update();
		if(SignalUpdate != null) SignalUpdate();
		stage.Redraw();
	}
}
