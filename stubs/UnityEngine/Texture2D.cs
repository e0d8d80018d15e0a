// Stand-in for UnityEngine.Texture2D: keeps its size and pixels; an image file gives its size from the PNG header and blank pixels.
// Nothing is drawn, so pixels read from the screen are blank; EncodeToPNG writes the pixels as a real PNG.
using System.IO;
using System.IO.Compression;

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

		public void Apply (bool updateMipmaps = true, bool makeNoLongerReadable = false)
		{
		}

		/// <summary>Nothing is drawn here, so the screen's pixels are blank.</summary>
		public void ReadPixels (Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			for (int y = 0; y < (int)source.height; y++) {
				for (int x = 0; x < (int)source.width; x++) {
					if (destX + x < width && destY + y < height) {
						pixels [(destY + y) * width + destX + x] = new Color32 (0, 0, 0, 255);
					}
				}
			}
		}

		/// <summary>The pixels as a PNG file: 8-bit RGBA, rows from the top, unfiltered.</summary>
		public byte[] EncodeToPNG ()
		{
			MemoryStream raw = new MemoryStream ();
			using (ZLibStream zlib = new ZLibStream (raw, CompressionLevel.Optimal, true)) {
				for (int y = height - 1; y >= 0; y--) {
					zlib.WriteByte (0);
					for (int x = 0; x < width; x++) {
						Color32 c = pixels [y * width + x];
						zlib.Write (new byte[] { c.r, c.g, c.b, c.a }, 0, 4);
					}
				}
			}
			MemoryStream png = new MemoryStream ();
			png.Write (new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			WriteChunk (png, "IHDR", new byte[] { (byte)(width >> 24), (byte)(width >> 16), (byte)(width >> 8), (byte)width, (byte)(height >> 24), (byte)(height >> 16), (byte)(height >> 8), (byte)height, 8, 6, 0, 0, 0 });
			WriteChunk (png, "IDAT", raw.ToArray ());
			WriteChunk (png, "IEND", new byte[0]);
			return png.ToArray ();
		}

		private static void WriteChunk (Stream png, string type, byte[] data)
		{
			byte[] typeAndData = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) {
				typeAndData [i] = (byte)type [i];
			}
			data.CopyTo (typeAndData, 4);
			WriteInt (png, data.Length);
			png.Write (typeAndData, 0, typeAndData.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in typeAndData) {
				crc ^= b;
				for (int k = 0; k < 8; k++) {
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			WriteInt (png, (int)~crc);
		}

		private static void WriteInt (Stream stream, int value)
		{
			stream.Write (new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
		}
	}
}
