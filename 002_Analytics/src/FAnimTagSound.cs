using UnityEngine;
using System.Xml;

/// <summary>
/// This class is for triggering sounds to play from anims.
/// </summary>
public class FAnimTagSound : FAnimTag {
	/// <summary>
	/// name of the sound set to play
	/// </summary>
	protected string mSoundSetName;

	/// <summary>
	///  ctor
	/// </summary>
	public FAnimTagSound() : base(AnimTagTypes.Sound) {
	}
	
	public string SoundSetName {
		get { return mSoundSetName; }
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
		
		// Name is required; a missing or empty attribute makes the tag fail to load.
		mSoundSetName = root.GetAttrib("Name");
		if(string.IsNullOrEmpty(mSoundSetName)) {
			return false;
		}
		
		return true;
	}
}
