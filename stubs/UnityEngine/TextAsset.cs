// Stand-in for UnityEngine.TextAsset: the bytes of a file under Resources.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; private set; }

		public TextAsset (byte[] bytes)
		{
			this.bytes = bytes;
		}

		public string text {
			get { return new UTF8Encoding (false).GetString (bytes).TrimStart ('\uFEFF'); }
		}
	}
}
