// Stand-in for UnityEngine.Camera: nothing is drawn; ScreenToWorldPoint takes a screen point as a point in the camera's own space, and the rays and screen points of the view are those of a camera without perspective.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main {
			get {
				foreach (Camera camera in Resources.FindObjectsOfTypeAll (typeof(Camera))) {
					if (camera.enabled && camera.tag == "MainCamera") {
						return camera;
					}
				}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint (Vector3 position)
		{
			return transform.TransformPoint (position);
		}

		/// <summary>Half the height of the view, in world units, of a camera that sees without perspective.</summary>
		public float orthographicSize { get; set; } = 5f;

		private float WorldPerPixel {
			get { return orthographicSize * 2f / Screen.height; }
		}

		/// <summary>The ray, along the camera's forward, from the point of its view plane seen at the pixel.</summary>
		public Ray ScreenPointToRay (Vector3 position)
		{
			Vector3 local = new Vector3 ((position.x - Screen.width * 0.5f) * WorldPerPixel, (position.y - Screen.height * 0.5f) * WorldPerPixel, 0f);
			return new Ray { origin = transform.position + transform.rotation * local, direction = transform.forward };
		}

		/// <summary>The pixel at which the point is seen, and its distance in front of the camera as z.</summary>
		public Vector3 WorldToScreenPoint (Vector3 position)
		{
			Vector3 local = Quaternion.Inverse (transform.rotation) * (position - transform.position);
			return new Vector3 (local.x / WorldPerPixel + Screen.width * 0.5f, local.y / WorldPerPixel + Screen.height * 0.5f, local.z);
		}
	}
}
