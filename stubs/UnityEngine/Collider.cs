// Stand-in for UnityEngine.Collider: a shape the physics engine hits; there is no physics engine here.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger { get; set; }
	}
}
