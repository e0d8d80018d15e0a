using UnityEngine;
using System;
using System.Xml;

/// <summary>
/// This class is used for Animation Tags, which do things like allow Attack spritebits to call attack methods
/// </summary>
public class FAnimTag {

	/// <summary>
	/// time when the anim tag should be activated... a value of 0.2 means a fifth of the way into the animation
	/// </summary>
	protected float mTime;
	
	/// <summary>
	/// type of the animtag
	/// </summary>
	protected AnimTagTypes mTagType = AnimTagTypes.Unknown;
	
	/// <summary>
	///  ctor
	/// </summary>
	/// <param name="tagType">tag type of this instance</param>
	public FAnimTag(AnimTagTypes tagType) {
		mTagType = tagType;
    }

	/// <summary>
	/// accessor
	/// </summary>
	public AnimTagTypes TagType {
		get { return mTagType; }
	}
	
	/// <summary>
	/// accessor
	/// </summary>
	public float Time {
		get { return mTime; }
	}
	
	/// <summary>
	/// Load from file
	/// </summary>
	/// <param name="root">xml to load from</param>
	/// <returns>true if successful</returns>
	public virtual bool LoadXml(XmlElement root) {
		// A missing Time attribute fails the whole tag, and every subclass except Spawn checks
		// this result first.
		if(!root.GetAttrib("Time", ref mTime)) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Static factory
	/// </summary>
	/// <param name="tagType">type to create</param>
	/// <returns>new object of The type</returns>
	static public FAnimTag AllocateForType(AnimTagTypes tagType) {
		// Attack tags need nothing beyond Time, so they use the base class directly; any other
		// type, including Unknown, yields null.
		switch (tagType) {
		case AnimTagTypes.Attack:		return new FAnimTag(tagType);
		case AnimTagTypes.Sound:		return new FAnimTagSound();
		case AnimTagTypes.Spawn:		return new FAnimTagSpawn();
		case AnimTagTypes.Data:			return new FAnimTagData();
		case AnimTagTypes.CallMethod:	return new FAnimTagCallMethod();
		case AnimTagTypes.ImpactEffect:	return new FAnimTagImpactEffect();
		}
		return null;
	}
	
    /// <summary>
    /// Builds a tag from an element's Type attribute; returns null if the type name does not parse,
    /// has no tag class, or the tag fails its own LoadXml.
    /// </summary>
    static public FAnimTag CreateFromXml(XmlElement root) {
		AnimTagTypes type = AnimTagTypes.Unknown;
		if(!FUtil.EnumTryParse(root.GetAttrib("Type"), ref type)) {
			return null;
		}
		FAnimTag animTag = AllocateForType(type);
		if(animTag == null)
			return null;
		
		bool bRet = animTag.LoadXml(root);	
		if(!bRet)
			return null;
		
		return animTag;
	}
}
