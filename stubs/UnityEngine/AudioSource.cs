// Stand-in for UnityEngine.AudioSource: keeps the volume the game sets; there is no audio device, so nothing is heard.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public float volume { get; set; } = 1f;
	}
}
