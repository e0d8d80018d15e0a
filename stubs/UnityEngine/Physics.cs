// Stand-in for UnityEngine.Physics: the engine's physics is not rebuilt here, so a cast hits nothing.
namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static RaycastHit[] RaycastAll (Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			return new RaycastHit[0];
		}

		public static RaycastHit[] SphereCastAll (Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			return new RaycastHit[0];
		}
	}
}
