// Stand-in for UnityEngine.Renderer: a component that holds materials; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;

		public Material[] materials { get; set; } = new Material[0];
	}
}
