/// <summary>
/// The debug page, over the others, where debug displays such as the frame-rate graph go.
/// </summary>
public class FPageDebug : FUIPage
{
	public FPageDebug (string name)
		: base (name)
	{
	}

	/// <summary>
	/// The frame-rate graph is built once the atlases are in; the page takes it then.
	/// </summary>
	protected override void HandleUpdate ()
	{
		base.HandleUpdate ();
		if (FFPSGraph.Instance != null && FFPSGraph.Instance.Graph != null && FFPSGraph.Instance.Graph.Container != this) {
			FFPSGraph.PageDebugInit (this);
		}
	}
}
