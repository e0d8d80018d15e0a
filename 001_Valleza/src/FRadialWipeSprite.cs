/// <summary>
/// A sprite of which only a wedge shows: from its base angle, clockwise or not, the share of a full
/// turn that its percentage gives. Nothing shows at zero.
/// </summary>
public class FRadialWipeSprite : FSprite
{
	protected bool mIsClockwise;

	protected float mBaseAngle;

	protected float mPercentage;

	public FRadialWipeSprite (string elementName, bool isClockwise, float baseAngle, float percentage)
		: base (elementName)
	{
		mIsClockwise = isClockwise;
		mBaseAngle = baseAngle;
		this.percentage = percentage;
	}

	public float percentage
	{
		get { return mPercentage; }
		set {
			mPercentage = UnityEngine.Mathf.Clamp01 (value);
			Visible = mPercentage > 0;
		}
	}
}
