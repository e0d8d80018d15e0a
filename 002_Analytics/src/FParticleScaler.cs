using UnityEngine;

/// <summary>
/// Keeps a particle system's start size proportional to the object's world x scale, as FTrailScaler does for trails.
/// </summary>
public class FParticleScaler : MonoBehaviour {
	protected float mInitialStartSize;
	protected float mLastScale = 1f;

	public void Awake () {
		ParticleSystem particles = GetComponent<ParticleSystem> ();
		if (particles == null) {
			GameObject.Destroy (this);
			return;
		}
		mInitialStartSize = particles.startSize;
		UpdateForScale (transform.lossyScale.x);
	}

	public void LateUpdate () {
		float scale = transform.lossyScale.x;
		if (scale != mLastScale) {
			UpdateForScale (scale);
		}
	}

	protected void UpdateForScale (float scale) {
		GetComponent<ParticleSystem> ().startSize = mInitialStartSize * scale;
		mLastScale = scale;
	}
}
