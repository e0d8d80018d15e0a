public partial class FGOTreeManager
{
	/// <summary>
	/// Static, so every instance shares this one FUnit reference; it is null until assigned.
	/// </summary>
	public static FUnit mTempItem;
}
