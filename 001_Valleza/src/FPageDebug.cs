/// <summary>
/// The debug page, over the others, where debug displays such as the frame-rate graph go.
/// </summary>
public class FPageDebug : FUIPage
{
	public FPageDebug (string name)
		: base (name)
	{
	}
}
