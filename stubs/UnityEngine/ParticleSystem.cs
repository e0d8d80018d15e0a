// Stand-in for UnityEngine.ParticleSystem: keeps its start size and whether it plays; no particles are simulated.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float startSize { get; set; } = 1f;

		public bool isPlaying { get; private set; }

		/// <summary>No particles are simulated, so there are never any out.</summary>
		public int particleCount {
			get { return 0; }
		}

		public void Play () { isPlaying = true; }

		public void Stop () { isPlaying = false; }

		public void Clear () { }
	}
}
