using UnityEngine;

/// <summary>
/// A node drawn as facets (quads) of an atlas element, which it writes into the stage's render layer.
/// </summary>
public class FFacetElementNode : FNode
{
	protected FAtlasElement mElement;
	protected FShader mShader;
	protected FFacetType mFacetType;
	protected int mNumberOfFacetsNeeded;

	public int _firstFacetIndex = -1;
	public FRenderLayer _renderLayer;
	protected int mFacetPass = -1;
	protected int mFacetsAllocated;

	public FFacetElementNode()
	{
	}

	public FFacetElementNode(string name) : base(name)
	{
	}

	protected void Init(FFacetType facetType, FAtlasElement element, int numberOfFacetsNeeded)
	{
		mFacetType = facetType;
		mElement = element;
		mNumberOfFacetsNeeded = numberOfFacetsNeeded;
	}

	public FAtlasElement Element { get { return mElement; } }

	/// <summary>
	/// Takes facets in the render layer once in each pass of the stage; when the node needs more than
	/// it was given, it has none until the stage's next pass.
	/// </summary>
	public void UpdateFacets()
	{
		FRenderLayer layer = mStage.RenderLayer;
		if(_renderLayer != layer || mFacetPass != layer.Pass)
		{
			_renderLayer = layer;
			mFacetPass = layer.Pass;
			mFacetsAllocated = mNumberOfFacetsNeeded;
			_firstFacetIndex = layer.AllocateFacets(mNumberOfFacetsNeeded);
		}
		else if(mNumberOfFacetsNeeded > mFacetsAllocated)
		{
			_firstFacetIndex = -1;
			mStage.HandleFacetsChanged();
		}
	}

	public override void RedrawInternal(bool shouldForceDirty, bool shouldUpdateDepth, bool wasMatrixDirty, bool wasAlphaDirty)
	{
		if(shouldUpdateDepth) UpdateFacets();
		if(shouldForceDirty || shouldUpdateDepth || wasMatrixDirty || wasAlphaDirty) PopulateRenderLayer();
	}

	/// <summary>
	/// Writes one quad, corners and uvs in the order top left, top right, bottom right, bottom left,
	/// as the nth of the node's facets.
	/// </summary>
	protected void WriteQuad(int facet, Vector2[] corners, Vector2[] uvs, Color color)
	{
		int vertex = (_firstFacetIndex + facet) * 4;
		Vector4 additive = ConcatenatedAdditiveTintColor;
		for(int i = 0; i < 4; i++)
		{
			mConcatenatedMatrix.ApplyVector3FromLocalVector2(ref _renderLayer.vertices[vertex + i], corners[i]);
			_renderLayer.uvs[vertex + i] = uvs[i];
			_renderLayer.colors[vertex + i] = color;
			_renderLayer.colors2[vertex + i] = additive;
		}
	}

	/// <summary>The node's colour as drawn: its concatenated colour with the concatenated alpha.</summary>
	protected Color DrawnColor
	{
		get { Color color = mConcatenatedColor; color.a *= mConcatenatedAlpha; return color; }
	}

	/// <summary>Writes the node's vertices; derived nodes write theirs and then call this.</summary>
	public virtual void PopulateRenderLayer()
	{
	}
}
