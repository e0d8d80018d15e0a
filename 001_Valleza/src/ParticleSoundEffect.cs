/*
 * Plays a sound set while a particle system's count rises and fades it out when the count falls,
 * comparing against the count from the previous frame. Awake turns the component off if no
 * particle system or sound set is found.
 */
using UnityEngine;

public class ParticleSoundEffect : MonoBehaviour
{
	public ParticleSystem particles;
    public string soundSet;
    protected int mCurrentParticleCount;
    protected FAudioHelper mAudioHelper;
	
	void Awake()
	{
        if (particles == null)
        {
		    particles = GetComponent<ParticleSystem>();
        }
        
        if ((particles == null) || (FApp.SoundManager.GetSoundSet(soundSet) == null))
        {
			enabled = false;
        }
	}
	
	void Update ()
	{
        // A rise starts the sound only if none is playing; a fall fades it over 0.75 s and clears
        // the handle, so the next rise starts it again.
        if (particles.particleCount > mCurrentParticleCount && mAudioHelper == null)
        {
            mAudioHelper = FApp.SoundManager.PlaySoundSet(soundSet, 1, 1, false);
        }
        else if (particles.particleCount < mCurrentParticleCount)
        {
            if (mAudioHelper != null)
            {
                mAudioHelper.FadeOut(0.75f, true);
            }
            
            mAudioHelper = null;
        }

        mCurrentParticleCount = particles.particleCount;	
	}

    void OnDestroy()
    {
        if (mAudioHelper != null)
        {
            // Silences the source before releasing the helper.
            mAudioHelper.GetComponent<AudioSource>().volume = 0;
            mAudioHelper.Release();
        }

        mAudioHelper = null;
    }
}
