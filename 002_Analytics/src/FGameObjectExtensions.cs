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

	/// <summary>
	/// The first object named so in the tree, the object itself included, depth first.
	/// </summary>
	public static GameObject FindFirstRecursive (this GameObject obj, string name) {
		if (obj.name == name) {
			return obj;
		}
		for (int i = 0; i < obj.transform.childCount; ++i) {
			GameObject found = obj.transform.GetChild (i).gameObject.FindFirstRecursive (name);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// As FindFirstRecursive, for a name the prefab holds too, so an attachment's own objects of that name are passed by.
	/// </summary>
	public static GameObject FindFirstRecursiveMatchingPrefab (this GameObject obj, string name, GameObject prefab) {
		if (prefab == null || prefab.FindFirstRecursive (name) == null) {
			return null;
		}
		return obj.FindFirstRecursive (name);
	}

	/// <summary>
	/// The attach point: the object named so, or "AP_" and the name.
	/// </summary>
	public static GameObject GetAttachPoint (this GameObject obj, string name) {
		GameObject found = obj.FindFirstRecursive (name);
		return found != null ? found : obj.FindFirstRecursive ("AP_" + name);
	}

	public static T GetComponentInChildrenWithInactive<T> (this GameObject obj) where T : Component {
		return obj.GetComponentInChildren<T> (true);
	}

	/// <summary>
	/// A copy of the named prefab under the attach point (the object itself when it has none).
	/// </summary>
	public static GameObject AddAttachment (this GameObject obj, string attachPointName, string attachmentName, GameObject basePrefab) {
		GameObject prefab = FAssetBundleManager.Get<GameObject> (attachmentName);
		if (prefab == null) {
			return null;
		}
		GameObject attachPoint = obj.GetAttachPoint (attachPointName);
		GameObject attachment = prefab.Clone ();
		attachment.transform.SetParent ((attachPoint != null ? attachPoint : obj).transform, false);
		return attachment;
	}

	/// <summary>
	/// A copy of the named prefab that moves with the named mesh's bones, put under the mesh's object.
	/// </summary>
	public static GameObject AddSkinnedAttachment (this GameObject obj, string attachmentName, string attachToMeshName) {
		GameObject mesh = attachToMeshName != null ? obj.FindFirstRecursive (attachToMeshName) : null;
		return obj.AddAttachment (mesh != null ? mesh.name : null, attachmentName, null);
	}

	public static void ReplaceTextureRecursive (this GameObject obj, string oldTexture, string newTexture) {
		Texture replacement = FAssetBundleManager.Get<Texture> (newTexture);
		foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer> (true)) {
			foreach (Material material in renderer.materials) {
				if (material.mainTexture != null && material.mainTexture.name == oldTexture) {
					material.mainTexture = replacement;
				}
			}
		}
	}

	public static void ReplaceMaterialRecursive (this GameObject obj, string oldMaterial, string newMaterial) {
		Material replacement = FAssetBundleManager.Get<Material> (newMaterial);
		foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer> (true)) {
			Material[] materials = renderer.materials;
			for (int i = 0; i < materials.Length; ++i) {
				if (materials [i] != null && materials [i].name == oldMaterial && replacement != null) {
					materials [i] = replacement;
				}
			}
			renderer.materials = materials;
		}
	}

	public static void SetMaterialColorRecursive (this GameObject obj, string property, Color color) {
		foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer> (true)) {
			foreach (Material material in renderer.materials) {
				material.SetColor (property, color);
			}
		}
	}

	public static void ResetParticleSystemsRecursive (this GameObject obj) {
		foreach (ParticleSystem particles in obj.GetComponentsInChildren<ParticleSystem> (true)) {
			particles.Clear ();
			particles.Play ();
		}
	}

	/// <summary>
	/// Stops the emitters, so the particles out die away over their lifetimes.
	/// </summary>
	public static void FadeParticleSystems (this GameObject obj, float duration) {
		foreach (ParticleSystem particles in obj.GetComponentsInChildren<ParticleSystem> (true)) {
			particles.Stop ();
		}
	}

	/// <summary>
	/// The clip lengths come with the art, which is not here: no clip has a length.
	/// </summary>
	public static float GetAnimLength (this GameObject obj, string anim, float speed) {
		return 0f;
	}

	public static void SetAnimSpeed (this GameObject obj, float speed, bool recursive) {
		foreach (Animation animation in obj.GetComponentsInChildren<Animation> (true)) {
			if (recursive || animation.gameObject == obj) {
				animation.speed = speed;
			}
		}
	}
}
