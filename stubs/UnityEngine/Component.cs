// Stand-in for UnityEngine.Component: a part of a GameObject.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public string tag {
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		/// <summary>
		/// T must be a Component here, unlike Unity, which also takes interfaces.
		/// </summary>
		public T GetComponent<T> () where T : Component
		{
			return gameObject.GetComponent<T> ();
		}

		public T GetComponentInChildren<T> () where T : Component
		{
			return gameObject.GetComponentInChildren<T> ();
		}
	}
}
