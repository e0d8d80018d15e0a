// Stand-in for UnityEngine.EventSystems: the engine's UI event system, which a file names in a using; the game's touches go through its own touch manager, so nothing here is called.
namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
	}
}
