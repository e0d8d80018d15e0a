// Stand-in for UnityEngine.GameObject: holds components; every live one takes part in the frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> All = new List<GameObject> ();

		internal readonly List<Component> components = new List<Component> ();

		public Transform transform { get; private set; }

		public bool activeSelf { get; private set; } = true;

		public int layer { get; set; }

		public string tag { get; set; } = "Untagged";

		public GameObject (string name)
		{
			this.name = name;
			transform = AddComponent<Transform> ();
			All.Add (this);
		}

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value)
		{
			// Only the flag changes, while Unity would also call OnEnable or OnDisable on the
			// object's behaviours.
			activeSelf = value;
		}

		public T AddComponent<T> () where T : Component
		{
			return (T)AddComponent (typeof(T));
		}

		/// <summary>Creates the component, whatever its constructor's access, and calls its Awake at once.</summary>
		public Component AddComponent (Type type)
		{
			Component component = (Component)Activator.CreateInstance (type, true);
			component.gameObject = this;
			components.Add (component);
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null) {
				// Awake runs here even on an inactive object, while Unity holds it back until the
				// object is first active.
				behaviour.Invoke ("Awake");
			}
			return component;
		}

		public T GetComponent<T> () where T : Component
		{
			return (T)GetComponent (typeof(T));
		}

		public Component GetComponent (Type type)
		{
			foreach (Component component in components) {
				if (!component.destroyed && type.IsInstanceOfType (component)) {
					return component;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T> () where T : Component
		{
			return GetComponentInChildren<T> (false);
		}

		public T GetComponentInChildren<T> (bool includeInactive) where T : Component
		{
			T[] found = GetComponentsInChildren<T> (includeInactive);
			return found.Length > 0 ? found [0] : null;
		}

		public T[] GetComponentsInChildren<T> () where T : Component
		{
			return GetComponentsInChildren<T> (false);
		}

		/// <summary>This object's components, then its children's, depth first.</summary>
		public T[] GetComponentsInChildren<T> (bool includeInactive) where T : Component
		{
			List<T> found = new List<T> ();
			Collect (found, includeInactive);
			return found.ToArray ();
		}

		private void Collect<T> (List<T> found, bool includeInactive) where T : Component
		{
			if (!includeInactive && !activeSelf) {
				return;
			}
			foreach (Component component in components) {
				if (!component.destroyed && component is T) {
					found.Add ((T)component);
				}
			}
			foreach (Transform child in transform.children) {
				child.gameObject.Collect (found, includeInactive);
			}
		}
	}
}
