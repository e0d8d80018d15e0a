// Stand-in for UnityEngine.Camera: nothing is drawn; a screen point is taken as a point in the camera's own space.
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
	}
}
