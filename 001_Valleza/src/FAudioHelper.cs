using UnityEngine;

/// <summary>
/// One playing sound on its own object: its clip, volume and pitch, fading over frames. The stand-in
/// engine has no audio device, so nothing is heard; a sound that is not looping ends after its
/// length, and one that self-destructs then goes with its object.
/// </summary>
public class FAudioHelper : MonoBehaviour
{
	public string Clip;
	public float Volume {
		get { return mSource.volume; }
		set { mSource.volume = value; }
	}
	public float Pitch = 1f;
	public bool Looping;
	public bool SelfDestruct;
	public float Length;
	public bool Playing;

	protected float mFadeFrom;
	protected float mFadeTo;
	protected float mFadeDuration;
	protected float mFadeTime;
	protected float mFadeDelay;
	protected bool mDestroyAfterFade;
	protected float mPlayedTime;
	protected AudioSource mSource;

	void Awake ()
	{
		mSource = gameObject.AddComponent<AudioSource> ();
	}

	public void Play (string clip, float volume, float pitch, bool looping, bool selfDestruct, float length)
	{
		Clip = clip;
		Volume = volume;
		Pitch = pitch;
		Looping = looping;
		SelfDestruct = selfDestruct;
		Length = length;
		Playing = true;
		mPlayedTime = 0f;
		mFadeDuration = 0f;
	}

	public void SetVolume (float volume)
	{
		Volume = volume;
		mFadeDuration = 0f;
	}

	/// <summary>
	/// From silence to the volume over the duration, after the delay.
	/// </summary>
	public void FadeIn (float duration, float volume, float delay)
	{
		StartFade (0f, volume, duration, delay, false);
	}

	public void FadeOut (float duration, bool destroyWhenDone)
	{
		StartFade (Volume, 0f, duration, 0f, destroyWhenDone);
	}

	public void Release ()
	{
		Playing = false;
		Destroy (gameObject);
	}

	protected void StartFade (float from, float to, float duration, float delay, bool destroyWhenDone)
	{
		mFadeFrom = from;
		mFadeTo = to;
		mFadeDuration = Mathf.Max (duration, 0.0001f);
		mFadeTime = 0f;
		mFadeDelay = delay;
		mDestroyAfterFade = destroyWhenDone;
		Volume = from;
	}

	void Update ()
	{
		if (mFadeDuration > 0f) {
			if (mFadeDelay > 0f) {
				mFadeDelay -= Time.deltaTime;
			} else {
				mFadeTime += Time.deltaTime;
				Volume = Mathf.Lerp (mFadeFrom, mFadeTo, mFadeTime / mFadeDuration);
				if (mFadeTime >= mFadeDuration) {
					mFadeDuration = 0f;
					if (mDestroyAfterFade) {
						Release ();
						return;
					}
				}
			}
		}
		mPlayedTime += Time.deltaTime;
		if (Playing && !Looping && mPlayedTime >= Length) {
			Playing = false;
			if (SelfDestruct) {
				Destroy (gameObject);
			}
		}
	}
}
