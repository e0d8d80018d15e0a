using UnityEngine;

/// <summary>
/// One atlas element drawn as a quad of the sprite's size around its anchor.
/// </summary>
public class FSprite : FFacetElementNode
{
	protected float mAnchorX = 0.5f;
	protected float mAnchorY = 0.5f;
	protected bool mFlipX;
	protected bool mFlipY;

	/// <summary>When set, a constrained sprite is sized to its extents; else it only moves to their centre.</summary>
	public bool ClipToExtents = true;

	public FSprite(string elementName) : this(string.Empty, elementName)
	{
	}

	public FSprite(string name, string elementName) : this(name, elementName, 1)
	{
	}

	protected FSprite(string name, string elementName, int numberOfFacetsNeeded) : base(name)
	{
		FAtlasElement element = Futile.AtlasManager.GetElementWithName(elementName);
		Init(FFacetType.Quad, element, numberOfFacetsNeeded);
		mShader = FShader.DefaultShader;
		mSize = element.SourceSize;
	}

	public void SetSprite(string elementName)
	{
		mElement = Futile.AtlasManager.GetElementWithName(elementName);
		mMatrixIsDirty = true;
	}

	public void FlipSprite(bool x, bool y)
	{
		mFlipX = x;
		mFlipY = y;
		mMatrixIsDirty = true;
	}

	public override float Width
	{
		get { return mSize.x; }
		set { mSize.x = value; mMatrixIsDirty = true; }
	}

	public override float Height
	{
		get { return mSize.y; }
		set { mSize.y = value; mMatrixIsDirty = true; }
	}

	public float AnchorX
	{
		get { return mAnchorX; }
		set { mAnchorX = value; mMatrixIsDirty = true; }
	}

	public override void HandleResize()
	{
		if(HasConstraints() && CalculateExtents())
		{
			Position = mExtents.center;
			if(ClipToExtents) SetSize(mExtents.width, mExtents.height);
		}
		ResizeChildren();
	}

	/// <summary>The element's uv of a point given in fractions of its width and height, flips applied.</summary>
	protected Vector2 ElementUV(float u, float v)
	{
		if(mFlipX) u = 1 - u;
		if(mFlipY) v = 1 - v;
		return new Vector2(mElement.uvRect.x + u * mElement.uvRect.width, mElement.uvRect.y + v * mElement.uvRect.height);
	}

	public override void PopulateRenderLayer()
	{
		if(mOnStage && _firstFacetIndex != -1)
		{
			float left = -mAnchorX * mSize.x;
			float bottom = -mAnchorY * mSize.y;
			float right = left + mSize.x;
			float top = bottom + mSize.y;
			WriteQuad(0, new Vector2[] { new Vector2(left, top), new Vector2(right, top), new Vector2(right, bottom), new Vector2(left, bottom) },
				new Vector2[] { ElementUV(0, 1), ElementUV(1, 1), ElementUV(1, 0), ElementUV(0, 0) }, DrawnColor);
			_renderLayer.HandleVertsChange();
		}
		base.PopulateRenderLayer();
	}
}
