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

		public GameObject () : this ("New Game Object")
		{
		}

		public GameObject (string name)
		{
			this.name = name;
			transform = AddComponent<Transform> ();
			All.Add (this);
		}

		public void SetActive (bool value)
		{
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
				behaviour.Invoke ("Awake");
			}
			return component;
		}

		public T GetComponent<T> () where T : Component
		{
			foreach (Component component in components) {
				if (!component.destroyed && component is T) {
					return (T)component;
				}
			}
			return null;
		}
	}
}
