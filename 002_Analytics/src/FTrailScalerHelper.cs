/*
 * Through ApplyFunctionRecursive, gives objects that have a TrailRenderer an FTrailScaler
 * component if they lack one.
 */
using UnityEngine;

public static class FTrailScalerHelper {
	public static void AddTrailScalerRecursive(this GameObject obj)
	{
		obj.ApplyFunctionRecursive(delegate(GameObject gameObj)
		{
			TrailRenderer component = gameObj.GetComponent<TrailRenderer>();
			// The existing-scaler check means repeated calls never add a second FTrailScaler.
			if (!(component == null) && !(gameObj.GetComponent<FTrailScaler>() != null))
			{
				gameObj.AddComponent<FTrailScaler>();
			}
		});
	}
}
