// Stand-in for UnityEngine.MeshFilter: the component that holds an object's mesh.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}
}
