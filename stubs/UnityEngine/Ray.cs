// Stand-in for UnityEngine.Ray: an origin and a direction.
namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin { get; set; }

		public Vector3 direction { get; set; }
	}
}
