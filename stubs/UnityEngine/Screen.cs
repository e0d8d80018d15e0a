// Stand-in for UnityEngine.Screen: the device's screen in pixels; a test or the host may set another size.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 1024;

		public static int height { get; set; } = 768;
	}
}
