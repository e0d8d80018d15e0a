using UnityEngine;

/// <summary>
/// An element drawn in nine slices, so its border keeps its size while the sprite stretches: corner
/// slices fixed, edges stretched along one axis, the interior along both (left out when the element
/// hides it).
/// </summary>
public class FSlicedSprite : FSprite
{
	protected float mBorderSize;

	public FSlicedSprite(string elementName) : this(elementName, -1f)
	{
	}

	/// <summary>A border size below zero takes the element's own border.</summary>
	public FSlicedSprite(string elementName, float borderSize) : base(string.Empty, elementName, 9)
	{
		SetSprite(elementName, borderSize);
	}

	public FSlicedSprite(string name, string elementName, float borderSize = -1f) : base(name, elementName, 9)
	{
		SetSprite(elementName, borderSize);
	}

	public void SetSprite(string elementName, float borderSize)
	{
		SetSprite(elementName);
		mBorderSize = borderSize;
		int facets = mElement.ShowSlicedInterior ? 9 : 8;
		if(facets != mNumberOfFacetsNeeded)
		{
			mNumberOfFacetsNeeded = facets;
			if(mStage != null) mStage.HandleFacetsChanged();
		}
	}

	/// <summary>Left, top, right and bottom borders in points, at most half the sprite each way.</summary>
	protected Vector4 Borders
	{
		get
		{
			Vector4 border = mBorderSize >= 0 ? new Vector4(mBorderSize, mBorderSize, mBorderSize, mBorderSize) : mElement.BorderSize;
			float halfWidth = mSize.x / 2;
			float halfHeight = mSize.y / 2;
			return new Vector4(Mathf.Min(border.x, halfWidth), Mathf.Min(border.y, halfHeight), Mathf.Min(border.z, halfWidth), Mathf.Min(border.w, halfHeight));
		}
	}

	public override void PopulateRenderLayer()
	{
		if(mOnStage && _firstFacetIndex != -1)
		{
			Vector4 border = Borders;
			float left = -mAnchorX * mSize.x;
			float bottom = -mAnchorY * mSize.y;
			float[] xs = { left, left + border.x, left + mSize.x - border.z, left + mSize.x };
			float[] ys = { bottom, bottom + border.w, bottom + mSize.y - border.y, bottom + mSize.y };
			Vector2 source = mElement.SourceSize;
			float[] us = { 0, source.x > 0 ? Mathf.Min(border.x / source.x, 0.5f) : 0, source.x > 0 ? 1 - Mathf.Min(border.z / source.x, 0.5f) : 1, 1 };
			float[] vs = { 0, source.y > 0 ? Mathf.Min(border.w / source.y, 0.5f) : 0, source.y > 0 ? 1 - Mathf.Min(border.y / source.y, 0.5f) : 1, 1 };
			Color color = DrawnColor;
			int facet = 0;
			for(int row = 0; row < 3; row++)
			{
				for(int column = 0; column < 3; column++)
				{
					if(row == 1 && column == 1 && !mElement.ShowSlicedInterior) continue;
					WriteQuad(facet++,
						new Vector2[] { new Vector2(xs[column], ys[row + 1]), new Vector2(xs[column + 1], ys[row + 1]), new Vector2(xs[column + 1], ys[row]), new Vector2(xs[column], ys[row]) },
						new Vector2[] { ElementUV(us[column], vs[row + 1]), ElementUV(us[column + 1], vs[row + 1]), ElementUV(us[column + 1], vs[row]), ElementUV(us[column], vs[row]) },
						color);
				}
			}
			_renderLayer.HandleVertsChange();
		}
	}
}
