// Stand-in for UnityEngine.ParticleSystem: keeps its start size; no particles are simulated.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float startSize { get; set; } = 1f;
	}
}
