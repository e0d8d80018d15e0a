// Stand-in for UnityEngine.Quaternion: rotations.
using System;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion (float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion (0f, 0f, 0f, 1f); } }

		public static Quaternion AngleAxis (float degrees, Vector3 axis)
		{
			axis = axis.normalized;
			float half = degrees * Mathf.Deg2Rad * 0.5f;
			float s = Mathf.Sin (half);
			return new Quaternion (axis.x * s, axis.y * s, axis.z * s, Mathf.Cos (half));
		}

		/// <summary>Z, then X, then Y, in degrees, as the engine applies them.</summary>
		public static Quaternion Euler (float x, float y, float z)
		{
			return AngleAxis (y, Vector3.up) * AngleAxis (x, Vector3.right) * AngleAxis (z, Vector3.forward);
		}

		public static Quaternion Euler (Vector3 euler)
		{
			return Euler (euler.x, euler.y, euler.z);
		}

		public Vector3 eulerAngles {
			get {
				float sinX = 2f * (w * x - y * z);
				float ex = Math.Abs (sinX) >= 1f ? Mathf.Sign (sinX) * 90f : (float)Math.Asin (sinX) * Mathf.Rad2Deg;
				float ey = Mathf.Atan2 (2f * (w * y + x * z), 1f - 2f * (x * x + y * y)) * Mathf.Rad2Deg;
				float ez = Mathf.Atan2 (2f * (w * z + x * y), 1f - 2f * (x * x + z * z)) * Mathf.Rad2Deg;
				return new Vector3 ((ex + 360f) % 360f, (ey + 360f) % 360f, (ez + 360f) % 360f);
			}
			set { this = Euler (value); }
		}

		/// <summary>The rotation that turns forward (z) to the direction, keeping up (y) upward.</summary>
		public static Quaternion LookRotation (Vector3 forward)
		{
			return LookRotation (forward, Vector3.up);
		}

		public static Quaternion LookRotation (Vector3 forward, Vector3 upwards)
		{
			if (forward.sqrMagnitude < 1E-10f) {
				return identity;
			}
			Vector3 f = forward.normalized;
			Vector3 r = Vector3.Cross (upwards, f);
			if (r.sqrMagnitude < 1E-10f) {
				r = Vector3.Cross (Mathf.Abs (f.z) < 0.9f ? Vector3.forward : Vector3.right, f);
			}
			r = r.normalized;
			Vector3 u = Vector3.Cross (f, r);
			// From the rotation matrix whose columns are r, u, f.
			float trace = r.x + u.y + f.z;
			if (trace > 0f) {
				float s = Mathf.Sqrt (trace + 1f) * 2f;
				return new Quaternion ((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
			}
			if (r.x > u.y && r.x > f.z) {
				float s = Mathf.Sqrt (1f + r.x - u.y - f.z) * 2f;
				return new Quaternion (0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			if (u.y > f.z) {
				float s = Mathf.Sqrt (1f + u.y - r.x - f.z) * 2f;
				return new Quaternion ((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			float t = Mathf.Sqrt (1f + f.z - r.x - u.y) * 2f;
			return new Quaternion ((f.x + r.z) / t, (f.y + u.z) / t, 0.25f * t, (r.y - u.x) / t);
		}

		public static Quaternion Inverse (Quaternion q)
		{
			return new Quaternion (-q.x, -q.y, -q.z, q.w);
		}

		public static Quaternion operator * (Quaternion a, Quaternion b)
		{
			return new Quaternion (
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3 (q.x, q.y, q.z);
			Vector3 t = Vector3.Cross (u, v) * 2f;
			return v + t * q.w + Vector3.Cross (u, t);
		}

		/// <summary>
		/// Equality is exact per component here, unlike Unity, whose == counts two rotations equal
		/// when their dot product is within a small tolerance of one.
		/// </summary>
		public static bool operator == (Quaternion a, Quaternion b) { return a.x == b.x && a.y == b.y && a.z == b.z && a.w == b.w; }
		public static bool operator != (Quaternion a, Quaternion b) { return !(a == b); }
		public override bool Equals (object other) { return other is Quaternion && this == (Quaternion)other; }
		public override int GetHashCode () { return x.GetHashCode () ^ (y.GetHashCode () << 2) ^ (z.GetHashCode () >> 2) ^ (w.GetHashCode () >> 1); }
	}
}
