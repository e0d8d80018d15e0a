using UnityEngine;

/// <summary>
/// A component of which the game has one. inst finds it, or creates it on a new GameObject.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T inst {
		get {
			if (!instance) {
				instance = FindObjectOfType<T> ();
				if (!instance) {
					instance = new GameObject (typeof(T).Name).AddComponent<T> ();
				}
			}
			return instance;
		}
	}
}
