using UnityEngine;
using System.Xml;

/// <summary>
/// This class is for giving attacks arbitrary data to pass to the HandleAttack message.
/// </summary>
public class FAnimTagData : FAnimTag {
	/// <summary>
	/// amount of arbitrary data
	/// </summary>
	protected string mDataName;
	protected float mDataFloat;
	protected int mDataInt;

	/// <summary>
	///  ctor
	/// </summary>
	public FAnimTagData() : base(AnimTagTypes.Data) {
	}
	
	public string DataName {
		get { return mDataName; }
	}
	
	public float DataFloat {
		get { return mDataFloat; }
	}

	public int DataInt {
		get { return mDataInt; }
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
		
		mDataName = root.GetAttrib("Name");
		// Name is required here too, while DataFloat and DataInt fall back to -1 when absent, so
		// -1 stands for not given.
		if(!FUtil.Valid(mDataName)) {
			return false;
		}
		
		mDataFloat = root.GetAttrib("DataFloat", -1.0f);
		mDataInt = root.GetAttrib("DataInt", -1);
		
		return true;
	}
}
