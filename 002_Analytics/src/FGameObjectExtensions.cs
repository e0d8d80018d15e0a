using System;
using UnityEngine;

/// <summary>
/// Helper "extensions" to the GameObject class
/// </summary>
public static class FGameObjectExtensions {
	/// <summary>
	/// Calls func on the object and then on each of its children, depth first.
	/// </summary>
	public static void ApplyFunctionRecursive (this GameObject obj, Action<GameObject> func) {
		func (obj);
		for (int i = 0; i < obj.transform.childCount; ++i) {
			obj.transform.GetChild (i).gameObject.ApplyFunctionRecursive (func);
		}
	}

	/// <summary>
	/// Sets the render queue of every material of the object's renderers and its children's.
	/// </summary>
	public static void SetMaterialRenderQueueRecursive (this GameObject obj, int renderQueue) {
		foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer> (true)) {
			foreach (Material material in renderer.materials) {
				material.renderQueue = renderQueue;
			}
		}
	}

	/// <summary>
	/// A new instance of the prefab.
	/// </summary>
	public static GameObject Clone (this GameObject prefab) {
		return UnityEngine.Object.Instantiate (prefab);
	}
}
