/*
 * Turns a float into a range label using named sets of sorted thresholds loaded from XML.
 * FBucketer.Init builds one FBucketInfo per named child element, and Bucket looks up the set by
 * name and asks it for the label.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

public class FBucketInfo {
	public List<float> Thresholds = new List<float>();
	public FBucketInfo() {
	}
	public bool LoadXml(XmlElement root) {
		foreach(XmlNode innerNode in root.ChildNodes) {
			if(innerNode.NodeType != XmlNodeType.Element) {
				continue;	
			}
			XmlElement child = innerNode as XmlElement;
			if(child == null) {
				continue;	
			}
			if(child.Name == "Threshold") {
				float val;
				if(!float.TryParse(child.GetAttribute("Value"), out val)) {
					Debug.LogError("invalid bucket threshold value");
					continue;
				}
				Thresholds.Add(val);
			} else if(child.Name == "Thresholds") {
				float start;
				if(!float.TryParse(child.GetAttribute("Start"), out start)) {
					continue;
				}
				float end;
				if(!float.TryParse(child.GetAttribute("End"), out end)) {
					continue;
				}
				float increment;
				if(!float.TryParse(child.GetAttribute("Increment"), out increment)) {
					continue;
				}
				if(increment <= 0.0f) {
					continue;
				}
				for(float value = start; value <= end; value += increment) {
					Thresholds.Add(value);
				}
			}
		}
		if(Thresholds.Count <= 0) {
			return false;
		}
		Thresholds.Sort();
		return true;
	}
	/// <summary>
	/// Returns the index of the first threshold greater than val, but a value equal to the last
	/// threshold counts as inside the last range. With 10, 20, 30: 5 gives 0, 10 gives 1, 30 gives
	/// 2 and 35 gives 3.
	/// </summary>
	public int IndexOfFirstAbove(float val) {
		int cnt = Thresholds.Count;
		for(int i = 0; i < cnt - 1; i++) {
			if(val < Thresholds[i]) {
				return i;
			}
		}
		// less than max
		if(val <= Thresholds[cnt - 1]) {
			return cnt - 1;
		}
		return cnt;
	}
	public string Bucket(float val) {
		int index = IndexOfFirstAbove(val);
		// Index 0 means below every threshold and an index past the end means above the last; any
		// other index names the range between neighbours, e.g. 15 gives 10-20.
		if(index == 0) {
			return "< " + Thresholds[0];
		} else if(index >= Thresholds.Count) {
			return "> " + Thresholds[Thresholds.Count - 1];
		}
		return Thresholds[index - 1] + "-" + Thresholds[index];	
	}
}

public class FBucketer {
	protected static Dictionary<string, FBucketInfo> mBucketInfos = new Dictionary<string, FBucketInfo>();
	public static void Init(string filename) {
		XmlElement root = FUtil.LoadXmlAsset(filename);
		if(root == null) {
			return;
		}
		foreach(XmlNode innerNode in root.ChildNodes) {
			if(innerNode.NodeType != XmlNodeType.Element) {
				continue;
			}
			XmlElement child = innerNode as XmlElement;
			if(child == null) {
				continue;	
			}
			// get the bucket info name
			string name = child.GetAttribute("Name");
			if(name == null) {
				continue;	
			}
			// load it
			FBucketInfo bucketInfo = new FBucketInfo();
			bool bRetVal = bucketInfo.LoadXml(child);
			if(!bRetVal) {
				continue;
			}
			// add to map
			mBucketInfos.Add(name, bucketInfo);
		}
	}
	public static string Bucket(string bucketInfoName, float val) {
		FBucketInfo bucketInfo = null;
		// An unknown set name yields an empty string instead of a label.
		if(!mBucketInfos.TryGetValue(bucketInfoName, out bucketInfo)) {
			return string.Empty;
		}
		return bucketInfo.Bucket(val);
	}
}
