// Stand-in for UnityEngine.Object: the base of what the engine owns, with its lookups, copies and destruction.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static readonly List<Object> pendingDestroy = new List<Object> ();

		public virtual string name { get; set; }

		internal bool destroyed;

		/// <summary>There is one scene here and it is never unloaded, so nothing is to be kept.</summary>
		public static void DontDestroyOnLoad (Object target)
		{
		}

		public static T FindObjectOfType<T> () where T : Object
		{
			return (T)FindObjectOfType (typeof(T));
		}

		/// <summary>
		/// Components on inactive GameObjects are found here too; Unity's FindObjectOfType skips
		/// inactive objects.
		/// </summary>
		public static Object FindObjectOfType (Type type)
		{
			foreach (GameObject go in GameObject.All.ToArray ()) {
				foreach (Component component in go.components) {
					if (!component.destroyed && type.IsInstanceOfType (component)) {
						return component;
					}
				}
			}
			return null;
		}

		/// <summary>Destroys the object at the end of the current frame, as the engine does.</summary>
		public static void Destroy (Object obj)
		{
			if (obj != null) {
				pendingDestroy.Add (obj);
			}
		}

		public static void DestroyImmediate (Object obj)
		{
			if (obj == null || obj.destroyed) {
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null) {
				foreach (Transform child in go.transform.children.ToArray ()) {
					DestroyImmediate (child.gameObject);
				}
				foreach (Component component in go.components.ToArray ()) {
					DestroyImmediate (component);
				}
				if (go.transform.parent != null) {
					go.transform.parent.children.Remove (go.transform);
				}
				GameObject.All.Remove (go);
			} else if (obj is Component) {
				MonoBehaviour behaviour = obj as MonoBehaviour;
				if (behaviour != null) {
					// Only OnDestroy is called here; Unity also calls OnDisable first on an
					// enabled behaviour.
					behaviour.Invoke ("OnDestroy");
				}
				((Component)obj).gameObject.components.Remove ((Component)obj);
			}
			obj.destroyed = true;
		}

		internal static void DestroyPending ()
		{
			Object[] pending = pendingDestroy.ToArray ();
			pendingDestroy.Clear ();
			foreach (Object obj in pending) {
				DestroyImmediate (obj);
			}
		}

		/// <summary>A copy of a GameObject (with its children and components) or of a component's GameObject.</summary>
		public static T Instantiate<T> (T original) where T : Object
		{
			return (T)Instantiate ((Object)original);
		}

		public static Object Instantiate (Object original)
		{
			GameObject go = original as GameObject;
			if (go != null) {
				return Clone (go, null);
			}
			Component component = original as Component;
			if (component != null) {
				GameObject copy = Clone (component.gameObject, null);
				return copy.components [component.gameObject.components.IndexOf (component)];
			}
			Object clone = (Object)original.MemberwiseClone ();
			clone.name = original.name + "(Clone)";
			return clone;
		}

		private static GameObject Clone (GameObject original, Transform parent)
		{
			GameObject copy = new GameObject (parent == null ? original.name + "(Clone)" : original.name);
			copy.layer = original.layer;
			copy.tag = original.tag;
			copy.SetActive (original.activeSelf);
			copy.transform.SetParent (parent, false);
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			copy.transform.localScale = original.transform.localScale;
			foreach (Component component in original.components) {
				if (component is Transform || component.destroyed) {
					continue;
				}
				// A shallow copy, so fields that point into the original hierarchy still point
				// there; Unity remaps such references to the new copy.
				Component clone = (Component)component.MemberwiseClone ();
				clone.gameObject = copy;
				copy.components.Add (clone);
				MonoBehaviour behaviour = clone as MonoBehaviour;
				if (behaviour != null) {
					behaviour.ResetRuntimeState ();
					behaviour.Invoke ("Awake");
				}
			}
			foreach (Transform child in original.transform.children) {
				Clone (child.gameObject, copy.transform);
			}
			return copy;
		}

		public static implicit operator bool (Object obj)
		{
			return obj != null && !obj.destroyed;
		}
	}
}
