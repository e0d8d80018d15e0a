using System;
using UnityEngine;

/// <summary>
/// The vertex arrays that facet nodes fill for the renderer, which is not rebuilt here: the layer
/// keeps what the nodes hand it. Facets are given out in drawing order after each reset.
/// </summary>
public class FRenderLayer
{
	public Vector3[] vertices = new Vector3[0];
	public Vector2[] uvs = new Vector2[0];
	public Color[] colors = new Color[0];
	public Vector4[] colors2 = new Vector4[0];

	public int FacetCount;
	public int Pass;
	public int VertsChangeCount;

	public void Reset()
	{
		FacetCount = 0;
		Pass++;
	}

	/// <summary>Gives out the next facets; returns the first one's index.</summary>
	public int AllocateFacets(int count)
	{
		int first = FacetCount;
		FacetCount += count;
		if(FacetCount * 4 > vertices.Length)
		{
			int size = FacetCount * 4;
			Array.Resize(ref vertices, size);
			Array.Resize(ref uvs, size);
			Array.Resize(ref colors, size);
			Array.Resize(ref colors2, size);
		}
		return first;
	}

	public void HandleVertsChange()
	{
		VertsChangeCount++;
	}
}
