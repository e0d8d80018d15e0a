/*
 * Loads Tip elements from the Data/Tips XML asset into a static list and serves them either in
 * rotation, with the position kept in player data, or at random.
 */
using UnityEngine;

using System;


using System.Xml;


using System.Collections.Generic;



public class FTipManager

{

	static protected List <FTip> mTips = new List <FTip> ();

	

	public FTipManager()

	{

	}

	

	static protected int mCurrentIndex = 0;

	

	static public bool Init()

	{

		// The saved index is restored before loading, so the first GetNextTip call shows the tip
		// after the one last shown.
		mCurrentIndex = FApp.PlayerData.TipIndex;

		

		

		XmlElement root = FUtil.LoadXmlAsset("Data/Tips");

		if (root == null)

		{

			return false;

		}

	

		

		

		return LoadXml(root);

	}

	

	static public bool LoadXml(XmlElement root)

	{

		foreach (XmlNode node in root.ChildNodes)

		{

			if (node.NodeType != XmlNodeType.Element)

			{

				continue;

			}

			

			

			if (node.Name == "Tip")

			{

				// Passes the current count, which is the list position this tip gets if ReadXml
				// accepts it; a rejected tip leaves that number for the next one.
				FTip tip = new FTip(mTips.Count);

				bool r = tip.ReadXml(node as XmlElement, "Tip");

				if (r == true)

				{

					mTips.Add(tip);

				}

				

				continue;

			}

		}

		

		return true;

	}

	

	

	static public FTip GetNextTip()

	{

		if (mTips.Count == 0)

		{

			return null;

		}

		

		mCurrentIndex ++;

		// Wraps to zero; with 3 tips, index 2 advances to 0.
		if (mCurrentIndex >= mTips.Count)

		{

			mCurrentIndex = 0;

		}

		

		FApp.PlayerData.TipIndex = mCurrentIndex;

		

		return mTips[mCurrentIndex];

	}

	

	static public FTip GetRandomTip()

	{

		if (mTips.Count == 0)

		{

			return null;

		}

		

		

		

		int index = FRandom.Generic.RangeIntExclusive(0, mTips.Count);

		return mTips[index];

	}

}
