// Stand-in for UnityEngine.Application: where the game keeps its files, and the platform it runs on.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>A folder on this machine; a run or a test may point it elsewhere.</summary>
		public static string persistentDataPath { get; set; } =
			Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Valleza");

		public static bool isPlaying {
			get { return true; }
		}

		public static RuntimePlatform platform {
			get { return RuntimePlatform.LinuxPlayer; }
		}
	}
}
