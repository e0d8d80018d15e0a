// Stand-in for UnityEngine.QualitySettings: keeps the quality level, texture limit and anti-aliasing that the game sets.
namespace UnityEngine
{
	public static class QualitySettings
	{
		private static int level;

		public static int masterTextureLimit { get; set; }

		public static int antiAliasing { get; set; }

		public static int GetQualityLevel ()
		{
			return level;
		}

		public static void SetQualityLevel (int index)
		{
			level = index;
		}
	}
}
