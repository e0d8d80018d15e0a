/// <summary>
/// How a label's text is laid out: wrapped at word breaks to the clip width, and clipped to the clip
/// width and height (in the font's own units; zero means no limit).
/// </summary>
public class FTextParams
{
	public bool Wrap;
	public float ClipWidth;
	public float ClipHeight;
}
