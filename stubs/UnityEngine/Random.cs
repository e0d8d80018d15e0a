// Stand-in for UnityEngine.Random: the engine's random numbers.
namespace UnityEngine
{
	public static class Random
	{
	}
}
