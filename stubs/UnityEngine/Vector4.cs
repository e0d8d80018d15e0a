// Stand-in for UnityEngine.Vector4.
namespace UnityEngine
{
	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4 (float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}


		public static Vector4 Lerp (Vector4 a, Vector4 b, float t)
		{
			t = Mathf.Clamp01 (t);
			return new Vector4 (a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
		}

		public static Vector4 operator + (Vector4 a, Vector4 b) { return new Vector4 (a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w); }
		/// <summary>
		/// This stub compares the four components exactly, unlike Unity, whose == also counts as
		/// equal two vectors that differ by a tiny amount.
		/// </summary>
		public static bool operator == (Vector4 a, Vector4 b) { return a.x == b.x && a.y == b.y && a.z == b.z && a.w == b.w; }
		public static bool operator != (Vector4 a, Vector4 b) { return !(a == b); }
		public override bool Equals (object other) { return other is Vector4 && this == (Vector4)other; }
		public override int GetHashCode () { return x.GetHashCode () ^ (y.GetHashCode () << 2) ^ (z.GetHashCode () >> 2) ^ (w.GetHashCode () >> 1); }
	}
}
