// Stand-in for UnityEngine.Hash128: a 128-bit hash written as 32 hex digits.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Hash128
	{
		private ulong high;
		private ulong low;

		/// <summary>The hash of 32 hex digits; anything else gives the invalid all-zero hash.</summary>
		public static Hash128 Parse (string hashString)
		{
			Hash128 hash = new Hash128 ();
			if (hashString != null && hashString.Length == 32) {
				ulong.TryParse (hashString.Substring (0, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out hash.high);
				ulong.TryParse (hashString.Substring (16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out hash.low);
			}
			return hash;
		}

		public bool isValid {
			get { return high != 0 || low != 0; }
		}

		public override string ToString ()
		{
			return high.ToString ("x16") + low.ToString ("x16");
		}
	}
}
