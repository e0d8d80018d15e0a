/// <summary>
/// Keeps one sound set playing while references are held: the first AddRef starts it and fades it
/// in, and the ReleaseRef that brings the count to zero or below fades it out. Its volume is the
/// global effect volume times the set's max volume times a per-entry volume.
/// </summary>
public class ExistSoundEntry
{
    protected int mRefCount = 0;
    protected string mSoundSetName;

    protected FAudioHelper mCurrentAudioHelper;

    protected float mSoundSetVolume = 1.0f;
    protected float mVolume = 1.0f;

    public ExistSoundEntry(string soundSetName)
    {
        mSoundSetName = soundSetName;
        FSoundSet soundSet = FApp.SoundManager.GetSoundSet(mSoundSetName);
        // Read once here, so later changes to the set's max volume are not applied.
        mSoundSetVolume = soundSet.PlaybackInfo.MaxVolume;
    }

    public void AddRef()
    {
        if (mCurrentAudioHelper == null)
        {
            // Starts at zero volume so the fade-in can ramp up over 0.25 seconds; if playback
            // fails, the next AddRef tries again.
            mCurrentAudioHelper = FApp.SoundManager.PlaySoundSet(mSoundSetName, 0.0f, 1.0f, true, false);
            if (mCurrentAudioHelper != null)
            {
                mCurrentAudioHelper.FadeIn(0.25f, FApp.SoundManager.EffectVolume * mSoundSetVolume * mVolume, 0.0f);
            }
        }
        mRefCount++;
    }

    public void ReleaseRef()
    {
        mRefCount--;
        if (mRefCount > 0)
            return;
        if (mCurrentAudioHelper == null)
            return;
        mCurrentAudioHelper.FadeOut(0.25f, true);
        // Cleared so that a later AddRef starts a fresh playback.
        mCurrentAudioHelper = null;
    }

    public void SetVolume(float volume)
    {
        mVolume = volume;
        VolumeChange();
    }

    public void VolumeChange()
    {
        // For example, 0.5 entry × 0.8 set × 1.0 effect gives 0.4.
        if (mCurrentAudioHelper!= null)
            mCurrentAudioHelper.SetVolume(mVolume * mSoundSetVolume * FApp.SoundManager.EffectVolume);
    }
}
