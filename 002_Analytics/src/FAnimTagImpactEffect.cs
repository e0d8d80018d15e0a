using UnityEngine;
using System.Xml;

/// <summary>
/// This class is for adding impact effects to attacks
/// </summary>
public class FAnimTagImpactEffect : FAnimTag {
	/// <summary>
	/// name of the impact effect
	/// </summary>
	protected string mImpactEffectName = null;

	/// <summary>
	///  ctor
	/// </summary>
	public FAnimTagImpactEffect() : base(AnimTagTypes.ImpactEffect) {
	}
	
	public string ImpactEffectName {
		get { return mImpactEffectName; }
	}

	/// <summary>
	/// Load from file
	/// </summary>
	/// <param name="root">xml root node to load from</param>
	/// <returns>true if successful</returns>
	public override bool LoadXml(XmlElement root) {
		bool bRet = base.LoadXml(root);
		if(!bRet)
			return false;
		
		// ImpactEffectName is required; the tag fails when it is missing or empty.
		mImpactEffectName = root.GetAttrib("ImpactEffectName");
		if(string.IsNullOrEmpty(mImpactEffectName)) {
			return false;
		}
		
		return true;
	}
}
