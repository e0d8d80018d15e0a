// Stand-in for UnityEngine.Resources: the game's assets, read from the Resources folder copied beside the build; a prefab is a blank placeholder object.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>The folder that 001_Valleza/Resources is copied to.</summary>
		private static string Folder {
			get { return Path.Combine (AppContext.BaseDirectory, "Resources"); }
		}

		/// <summary>The asset at the path, given without its extension: a file here is a TextAsset, anything else a prefab.</summary>
		public static Object Load (string path)
		{
			return Load (path, typeof(TextAsset)) ?? Load (path, typeof(GameObject));
		}

		private static readonly Dictionary<string, GameObject> placeholders = new Dictionary<string, GameObject> ();

		/// <summary>
		/// The art is not here: a prefab asked for is a blank placeholder object of that name, the
		/// same one each time it is asked for.
		/// </summary>
		public static Object Load (string path, Type systemTypeInstance)
		{
			if (systemTypeInstance == typeof(GameObject)) {
				GameObject placeholder;
				if (!placeholders.TryGetValue (path, out placeholder) || placeholder.destroyed) {
					placeholder = new GameObject (Path.GetFileName (path));
					placeholders [path] = placeholder;
				}
				return placeholder;
			}
			if (!systemTypeInstance.IsAssignableFrom (typeof(TextAsset))) {
				return null;
			}
			string file = Path.Combine (Folder, path);
			string folder = Path.GetDirectoryName (file);
			if (!Directory.Exists (folder)) {
				return null;
			}
			foreach (string found in Directory.GetFiles (folder, Path.GetFileName (file) + ".*")) {
				return new TextAsset (File.ReadAllBytes (found)) { name = Path.GetFileNameWithoutExtension (found) };
			}
			return null;
		}

		/// <summary>Nothing is held in memory for an asset here, so there is nothing to free.</summary>
		public static void UnloadAsset (Object assetToUnload)
		{
		}

		/// <summary>The live objects and components of the type.</summary>
		public static Object[] FindObjectsOfTypeAll (Type type)
		{
			List<Object> found = new List<Object> ();
			foreach (GameObject go in GameObject.All) {
				if (type.IsInstanceOfType (go)) {
					found.Add (go);
				}
				foreach (Component component in go.components) {
					if (!component.destroyed && type.IsInstanceOfType (component)) {
						found.Add (component);
					}
				}
			}
			Array typed = Array.CreateInstance (type, found.Count);
			Array.Copy (found.ToArray (), typed, found.Count);
			return (Object[])typed;
		}
	}
}
