// Stand-in for UnityEngine.Transform: every GameObject has one.
namespace UnityEngine
{
	public class Transform : Component
	{
	}
}
