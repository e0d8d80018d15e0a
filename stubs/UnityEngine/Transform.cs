// Stand-in for UnityEngine.Transform: position, rotation and scale in a tree of parents and children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		private Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform> ();

		public Vector3 localPosition { get; set; }

		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent {
			get { return parentTransform; }
			set { SetParent (value, true); }
		}

		public int childCount {
			get { return children.Count; }
		}

		/// <summary>
		/// An out-of-range index throws ArgumentOutOfRangeException from the list here; Unity
		/// throws UnityException.
		/// </summary>
		public Transform GetChild (int index)
		{
			return children [index];
		}

		public void SetParent (Transform newParent, bool worldPositionStays)
		{
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			if (parentTransform != null) {
				parentTransform.children.Remove (this);
			}
			parentTransform = newParent;
			if (newParent != null) {
				newParent.children.Add (this);
			}
			if (worldPositionStays) {
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
				localScale = new Vector3 (worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
			}
		}

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint (localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint (value); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse (parentTransform.rotation) * value; }
		}

		public Vector3 lossyScale {
			get { return parentTransform == null ? localScale : Vector3.Scale (parentTransform.lossyScale, localScale); }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler (value); }
		}

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
		}

		/// <summary>From this transform's space to world space.</summary>
		public Vector3 TransformPoint (Vector3 point)
		{
			return position + rotation * Vector3.Scale (lossyScale, point);
		}

		public Vector3 InverseTransformPoint (Vector3 point)
		{
			Vector3 local = Quaternion.Inverse (rotation) * (point - position);
			Vector3 scale = lossyScale;
			return new Vector3 (local.x / scale.x, local.y / scale.y, local.z / scale.z);
		}

		public void Rotate (Vector3 eulerAngles)
		{
			localRotation = localRotation * Quaternion.Euler (eulerAngles);
		}

		public void Rotate (float x, float y, float z)
		{
			Rotate (new Vector3 (x, y, z));
		}

		/// <summary>A child by name, or a path of names split by '/'.</summary>
		public Transform Find (string name)
		{
			Transform found = this;
			foreach (string part in name.Split ('/')) {
				found = found.children.Find (child => child.gameObject.name == part);
				if (found == null) {
					return null;
				}
			}
			return found;
		}

		/// <summary>
		/// This walks a copy of the children, so reparenting or destroying during the loop skips no
		/// child; Unity's enumerator reads the live list by index.
		/// </summary>
		public IEnumerator GetEnumerator ()
		{
			return children.ToArray ().GetEnumerator ();
		}
	}
}
