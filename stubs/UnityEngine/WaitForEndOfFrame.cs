// Stand-in for UnityEngine.WaitForEndOfFrame: holds a coroutine until the next frame.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
