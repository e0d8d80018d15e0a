// Stand-in for UnityEngine.Material: keeps the render queue and texture offsets that the game sets; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private readonly Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2> ();

		public int renderQueue { get; set; }

		public void SetTextureOffset (string name, Vector2 value)
		{
			textureOffsets [name] = value;
		}

		public Vector2 GetTextureOffset (string name)
		{
			Vector2 value;
			textureOffsets.TryGetValue (name, out value);
			return value;
		}
	}
}
