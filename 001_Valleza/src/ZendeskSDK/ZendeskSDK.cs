/*
 * Declares enums with explicit int values, so each member casts to and from a fixed integer.
 */
using UnityEngine;
using System.Security.Cryptography;
using AOT;

namespace ZendeskSDK
{
	public enum UIACTIONSHEETSTYLE : int
	{
		UIACTIONSHEETSTYLEAUTOMATIC = -1,
		UIACTIONSHEETSTYLEDEFAULT = 0,
		UIACTIONSHEETSTYLEBLACKTRANSLUCENT = 1,
		UIACTIONSHEETSTYLEBLACKOPAQUE = 2
	}

	public enum UIACTIVITYINDICATORVIEWSTYLE : int
	{
		UIACTIVITYINDICATORVIEWSTYLEWHITELARGE = 0,
		UIACTIVITYINDICATORVIEWSTYLEWHITE = 1,
		UIACTIVITYINDICATORVIEWSTYLEGRAY = 2
	}

	public enum UIBARSTYLE : int
	{
		UIBARSTYLEDEFAULT = 0,
		UIBARSTYLEBLACK = 1
	}

	public enum ZDKRMAAction : int
	{
		/// <summary>
		/// Numbering starts at 1, so the default value 0 matches no named member.
		/// </summary>
		ZDKRMARateApp = 1,
		ZDKRMASendFeedback = 2,
		ZDKRMADontAskAgain = 3,
		ZDKRMAUndisplayed = 4
	}
}
