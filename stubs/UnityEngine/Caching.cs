// Stand-in for UnityEngine.Caching: the engine's bundle cache; nothing is cached here.
namespace UnityEngine
{
	public static class Caching
	{
		public static bool IsVersionCached (string url, Hash128 hash)
		{
			return false;
		}
	}
}
