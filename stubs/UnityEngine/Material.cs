// Stand-in for UnityEngine.Material: keeps the render queue, texture, colours and texture offsets that the game sets; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private readonly Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2> ();

		private readonly Dictionary<string, Color> colors = new Dictionary<string, Color> ();

		public int renderQueue { get; set; }

		public Texture mainTexture { get; set; }

		public void SetColor (string name, Color value)
		{
			colors [name] = value;
		}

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
