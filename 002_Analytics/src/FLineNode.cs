using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A line of the given thickness through its points, one quad to a segment, each segment in the
/// colour of the point it ends at (white when that has none). Invalidate after changing the points.
/// </summary>
public class FLineNode : FFacetElementNode
{
	public List<Vector2> Points = new List<Vector2>();
	public List<Color> Colors = new List<Color>();

	protected float mLineWidth;

	public FLineNode(float lineWidth)
	{
		mLineWidth = lineWidth;
		Init(FFacetType.Quad, Futile.AtlasManager.GetElementWithName("WhiteSquare.png", false), 0);
		mShader = FShader.DefaultShader;
	}

	public override void Invalidate()
	{
		base.Invalidate();
		int facets = Mathf.Max(Points.Count - 1, 0);
		if(facets != mNumberOfFacetsNeeded)
		{
			mNumberOfFacetsNeeded = facets;
			if(mStage != null) mStage.HandleFacetsChanged();
		}
	}

	public override void PopulateRenderLayer()
	{
		if(mOnStage && _firstFacetIndex != -1)
		{
			Vector2 uv = 0.5f * (mElement.uvBottomLeft + mElement.uvTopRight);
			Vector2[] uvs = { uv, uv, uv, uv };
			Color drawn = DrawnColor;
			for(int i = 0; i < mNumberOfFacetsNeeded; i++)
			{
				Vector2 start = Points[i];
				Vector2 end = Points[i + 1];
				Vector2 along = end - start;
				float length = along.magnitude;
				Vector2 side = length > 0 ? new Vector2(-along.y, along.x) * (mLineWidth / 2 / length) : Vector2.zero;
				Color color = drawn * (i + 1 < Colors.Count ? Colors[i + 1] : Color.white);
				WriteQuad(i, new Vector2[] { start + side, end + side, end - side, start - side }, uvs, color);
			}
			_renderLayer.HandleVertsChange();
		}
		base.PopulateRenderLayer();
	}
}
