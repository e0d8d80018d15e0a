// Stand-in for UnityEngine.Object: the base of what the engine owns, with its lookups.
using System;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }

		internal bool destroyed;

		/// <summary>There is one scene here and it is never unloaded, so nothing is to be kept.</summary>
		public static void DontDestroyOnLoad (Object target)
		{
		}

		public static T FindObjectOfType<T> () where T : Object
		{
			return (T)FindObjectOfType (typeof(T));
		}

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

		public static implicit operator bool (Object obj)
		{
			return obj != null && !obj.destroyed;
		}
	}
}
