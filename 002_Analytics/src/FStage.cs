/// <summary>
/// The root of the node tree, as big as the screen. Each frame it redraws the tree; after a change
/// of facets it also hands out depths and render-layer facets anew, in drawing order.
/// </summary>
public class FStage : FNode
{
	protected FRenderLayer mRenderLayer = new FRenderLayer();
	protected bool mFacetsChanged = true;
	protected int mNextDepth;

	public FStage() : base("Stage")
	{
		mStage = this;
		mOnStage = true;
	}

	public FRenderLayer RenderLayer { get { return mRenderLayer; } }

	public override float Width { get { return Futile.Screen.Width; } }
	public override float Height { get { return Futile.Screen.Height; } }

	public void HandleFacetsChanged()
	{
		mFacetsChanged = true;
	}

	public int NextDepth()
	{
		return mNextDepth++;
	}

	public void Redraw()
	{
		bool shouldUpdateDepth = mFacetsChanged;
		mFacetsChanged = false;
		if(shouldUpdateDepth)
		{
			mNextDepth = 0;
			mRenderLayer.Reset();
		}
		Redraw(false, shouldUpdateDepth);
		if(shouldUpdateDepth) Futile.TouchManager.HandleDepthChange();
	}
}
