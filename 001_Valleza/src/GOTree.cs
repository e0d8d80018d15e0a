/*
 * Declares an empty marker attribute and a plain holder for a game object's base, prefab,
 * animation definition and display transforms; the hero-picker and meta-map rotations fall back to
 * the canonical rotation until they are set.
 */
using UnityEngine;
using System;

public class GOTreeInit : System.Attribute
{
	public GOTreeInit ()
	{
	}
}

public class FGOTreeInstance 
{
	public GameObject Base { get; set; }
	public Vector2 AnchorOffset { get; set; }
	public FAnimDef AnimDef { get; set; }
	public GameObject BasePrefab { get; set; }

	public Vector2 mCanonicalSize = new Vector2 (-1, 1);
	public Vector2 CanonicalSize
	{
		get { return mCanonicalSize; }
		set { mCanonicalSize = value; }
	}
	
	protected Vector3 mCanonicalRotation = Vector3.zero;
	public Vector3 CanonicalRotation
	{
		get { return mCanonicalRotation; }
		set { mCanonicalRotation = value; }
	}
	
	/// <summary>
	/// An x of float.MaxValue marks this as unset, so the getter returns CanonicalRotation; setting
	/// (0,90,0) makes it return (0,90,0), and setting a vector whose x is float.MaxValue restores
	/// the fallback.
	/// </summary>
	protected Vector3 mHeroPickerRotation = new Vector3(float.MaxValue, 0, 0);
	public Vector3 HeroPickerRotation
	{
		get 
		{
			if (mHeroPickerRotation.x != float.MaxValue) 
			{
				return mHeroPickerRotation;
			}
			return mCanonicalRotation;
		}
		set { mHeroPickerRotation = value; }
	}	

	/// <summary>
	/// Unlike the rotations, the scales have no fallback and default to one.
	/// </summary>
	protected Vector3 mHeroPickerScale = Vector3.one;	
	public Vector3 HeroPickerScale
	{
		get { return mHeroPickerScale; }
		set { mHeroPickerScale = value; }
	}
	
	/// <summary>
	/// Same float.MaxValue rule as the hero-picker rotation.
	/// </summary>
	protected Vector3 mMetaMapRotation = new Vector3(float.MaxValue, 0, 0);
	public Vector3 MetaMapRotation
	{
		get
		{
			if (mMetaMapRotation.x != float.MaxValue) 
			{
				return mMetaMapRotation;
			}
			return mCanonicalRotation;
		}
		set { mMetaMapRotation = value; }
	}

	protected Vector3 mMetaMapScale = Vector3.one;	
	public Vector3 MetaMapScale
	{
		get { return mMetaMapScale; }
		set { mMetaMapScale = value; }
	}

	public FGOTreeInstance ()
	{
	}
}
