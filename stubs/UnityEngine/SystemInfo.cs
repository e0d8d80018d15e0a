// Stand-in for UnityEngine.SystemInfo: what this machine says of itself.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel {
			get { return RuntimeInformation.OSDescription; }
		}

		/// <summary>The same on every run on this machine.</summary>
		public static string deviceUniqueIdentifier {
			get { return Environment.MachineName + "-" + Environment.UserName; }
		}
	}
}
