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

		/// <summary>The game's package name on the device.</summary>
		public static string identifier { get; set; } = "example.valleza";

		public static bool isPlaying {
			get { return true; }
		}

		/// <summary>The last address the game asked the device to open; nothing opens it here.</summary>
		public static string openedURL { get; private set; }

		public static void OpenURL (string url)
		{
			openedURL = url;
		}

		public static RuntimePlatform platform {
			get { return RuntimePlatform.LinuxPlayer; }
		}
	}
}
