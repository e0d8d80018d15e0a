// Stand-in for UnityEngine.RaycastHit: what a ray hit, and how far along.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider { get; set; }

		public float distance { get; set; }
	}
}
