using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// This class is for having attacks call arbitrary methods on the unit
/// </summary>
public class FAnimTagCallMethod : FAnimTag {
	/// <summary>
	/// method to call and its parameters
	/// </summary>
	protected string mMethodName;
	protected object[] mParams = null;

	/// <summary>
	///  ctor
	/// </summary>
	public FAnimTagCallMethod() : base(AnimTagTypes.CallMethod) {
	}
	
	public string MethodName {
		get { return mMethodName; }
	}
	
	public object[] Params {
		get { return mParams; }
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
		
		mMethodName = root.GetAttrib("Name");
		if(string.IsNullOrEmpty(mMethodName)) {
			return false;
		}
		
		List<System.Object> paramList = new List<System.Object>();
		
		// support shorthand syntax
		string stringParam = root.GetAttrib("StringParam");
		if(stringParam != null) {
			paramList.Add(stringParam);
		}
		
		float floatParam = 0.0f;
		if(root.GetAttrib("FloatParam", ref floatParam)) {
			paramList.Add(floatParam);
		}
		
		int intParam = 0;
		if(root.GetAttrib("IntParam", ref intParam)) {
			paramList.Add(intParam);
		}
		
		bool boolParam = false;
		if(root.GetAttrib("BoolParam", ref boolParam)) {
			paramList.Add(boolParam);
		}
		
		// parse params in order...
		foreach(XmlNode xn in root.ChildNodes) {
			if(xn.NodeType != XmlNodeType.Element)
				continue;
			
			XmlElement xe = xn as XmlElement;
			if(xe.Name == "StringParam") {
				paramList.Add(xe.GetAttrib("Value"));
			} else if(xe.Name == "FloatParam") {
				paramList.Add(xe.GetAttrib("Value", 0.0f));
			} else if(xe.Name == "IntParam") {
				paramList.Add(xe.GetAttrib("Value", 0));
			} else if(xe.Name == "BoolParam") {
				paramList.Add(xe.GetAttrib("Value", false));
			}
		}
		
		// An empty list is stored as null rather than as an empty array, so callers must handle
		// null Params.
		if(paramList.Count > 0) {
			mParams = paramList.ToArray();
		} else {
			mParams = null;
		}
		
		return true;
	}
}
