// Stand-in for UnityEngine.RuntimePlatform: the platforms the game names, and this one.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		LinuxPlayer,
		IPhonePlayer,
		Android
	}
}
