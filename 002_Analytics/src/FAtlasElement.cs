/*
 * Holds the data describing one sprite region of an atlas: its name and indexes, its UV rectangle
 * and four UV corners, its source rectangle and size, its border sizes, and its trimmed, rotated
 * and sliced-interior flags. Clone produces an independent element carrying the same values.
 */
using UnityEngine;

public class FAtlasElement
{
	public string Name;
	public int IndexInAtlas;
	public int IndexInManager;
	public FAtlas Atlas;
	public int AtlasIndex;

	public Rect uvRect;
	public Vector2 uvTopLeft,uvTopRight,uvBottomRight,uvBottomLeft;
	public Rect SourceRect;
	public Vector2 SourceSize;
	public Vector4 BorderSize;
	public bool IsTrimmed;
	/// <summary>
	/// Starts as true, while IsTrimmed and IsRotated start as false.
	/// </summary>
	public bool ShowSlicedInterior = true;
	public bool IsRotated;

	public FAtlasElement()
	{
		
	}
	
	/// <summary>
	/// Copies each field one by one into a new element, so reassigning a field on the copy leaves
	/// this element's fields unchanged.
	/// </summary>
	public FAtlasElement Clone()
	{
		return new FAtlasElement()
		{
			Name = Name,
			IndexInAtlas = IndexInAtlas,
			IndexInManager = IndexInManager,
			Atlas = Atlas,
			AtlasIndex = AtlasIndex,
			uvRect = uvRect,
			uvTopLeft = uvTopLeft,
			uvTopRight = uvTopRight,
			uvBottomRight = uvBottomRight,
			uvBottomLeft = uvBottomLeft,
			SourceRect = SourceRect,
			SourceSize = SourceSize,
			BorderSize = BorderSize,
			IsTrimmed = IsTrimmed,
			IsRotated = IsRotated,
			ShowSlicedInterior = ShowSlicedInterior,
		};
	}
}
