// Stand-in for UnityEngine.SkinnedMeshRenderer: a mesh with the bones that move it; nothing is drawn.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }

		public Transform rootBone { get; set; }

		public Transform[] bones { get; set; } = new Transform[0];
	}
}
