using UnityEngine;

/// <summary>
/// Starts the game: the one component that the engine runs first, and through which the game's
/// parts reach each other.
/// </summary>
public class FApp : MonoBehaviour
{
	public static FApp Instance;

	void Awake ()
	{
		Instance = this;
		DontDestroyOnLoad (gameObject);
	}

	void Start ()
	{
		// Sets the analytics pipeline going: its queues, schedulers and senders.
		ValviLixInit analytics = MonoSingleton<ValviLixInit>.inst;
	}
}
