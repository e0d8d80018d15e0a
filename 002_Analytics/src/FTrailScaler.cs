/*
 * Keeps a TrailRenderer's widths proportional to this object's world x scale. Awake stores the
 * starting widths, or removes this component if there is no TrailRenderer, and LateUpdate rescales
 * only when the scale has changed.
 */
using UnityEngine;

public class FTrailScaler : MonoBehaviour
{
	protected float mInitialStartWidth;
	protected float mInitialEndWidth;
	protected float mLastScale = 1f;
	
	public void Awake()
	{
		TrailRenderer trail = GetComponent<TrailRenderer>();
		if (trail == null)
		{
			GameObject.Destroy(this);
			return;
		}
		
		mInitialStartWidth = trail.startWidth;
		mInitialEndWidth = trail.endWidth;
		UpdateForScale(transform.lossyScale.x);
	}
	
	public void LateUpdate()
	{
		float scale = transform.lossyScale.x;
		if (scale != mLastScale)
		{
			UpdateForScale(scale);
		}
	}
	
	protected void UpdateForScale(float scale)
	{
		TrailRenderer trail = GetComponent<TrailRenderer>();
		// Widths come from the stored starting values, so changes do not compound: scale 2
		// followed by 0.5 gives half the original widths.
		trail.startWidth = mInitialStartWidth * scale;
		trail.endWidth = mInitialEndWidth * scale;
		mLastScale = scale;
	}
}
