// Stand-in for UnityEngine.YieldInstruction: what a coroutine may yield.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
