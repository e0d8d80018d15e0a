// Stand-in for UnityEngine.Texture2D: keeps its size and pixels; an image file gives its size from the PNG header and blank pixels.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private Color32[] pixels;

		public Texture2D (int width, int height, TextureFormat format, bool mipmap)
		{
			Resize (width, height);
		}

		private void Resize (int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
		}

		/// <summary>Takes the size of a PNG; false for other data.</summary>
		public bool LoadImage (byte[] data)
		{
			if (data == null || data.Length < 24 || data [1] != 'P' || data [2] != 'N' || data [3] != 'G') {
				return false;
			}
			Resize (data [16] << 24 | data [17] << 16 | data [18] << 8 | data [19], data [20] << 24 | data [21] << 16 | data [22] << 8 | data [23]);
			return true;
		}

		public Color32[] GetPixels32 ()
		{
			return (Color32[])pixels.Clone ();
		}

		public void SetPixels32 (Color32[] colors)
		{
			pixels = (Color32[])colors.Clone ();
		}

		public void Apply (bool updateMipmaps, bool makeNoLongerReadable)
		{
		}
	}
}
