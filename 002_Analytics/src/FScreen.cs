/// <summary>
/// The screen in points (pixels divided by the display scale), with the stage's origin at a fraction
/// of it: at 0.5 and 0.5 the stage's point (0, 0) is the screen's centre.
/// </summary>
public class FScreen
{
	public float PixelWidth;
	public float PixelHeight;
	public float OriginX = 0.5f;
	public float OriginY = 0.5f;
	public float Width;
	public float Height;

	public FScreen(float pixelWidth, float pixelHeight, float displayScale)
	{
		PixelWidth = pixelWidth;
		PixelHeight = pixelHeight;
		Width = pixelWidth / displayScale;
		Height = pixelHeight / displayScale;
	}

	public float HalfWidth { get { return Width / 2; } }
	public float HalfHeight { get { return Height / 2; } }
}
