/// <summary>
/// How a page lays out its nodes against the screen.
/// </summary>
public enum LayoutStyles
{
	PercentOfLayoutSize
}
