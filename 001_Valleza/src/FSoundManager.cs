using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The sound sets by name, read from the sound sets file, and the volume of sound effects.
/// </summary>
public class FSoundManager
{
	protected Dictionary<string, FSoundSet> mSoundSets = new Dictionary<string, FSoundSet> ();

	public float EffectVolume { get; set; }

	public FSoundManager ()
	{
		EffectVolume = 1f;
	}

	public static FSoundManager CreateFromXmlFile (string filename)
	{
		XmlElement root = FUtil.LoadXmlAsset (filename);
		if (root == null) {
			return null;
		}
		FSoundManager manager = new FSoundManager ();
		foreach (XmlElement element in root.SelectNodes ("SoundSet")) {
			FSoundSet soundSet = new FSoundSet ();
			if (soundSet.LoadXml (element) && FUtil.Valid (soundSet.Name)) {
				manager.mSoundSets [soundSet.Name] = soundSet;
			}
		}
		return manager;
	}

	public FSoundSet GetSoundSet (string name)
	{
		return mSoundSets.Get (name);
	}

	/// <summary>
	/// Nothing in the game plays an ambient bed under a level, so there is none to fade.
	/// </summary>
	public void FadeOutAmbientBed (float time)
	{
	}

	/// <summary>
	/// Plays the set at the origin at the effects volume; null for an unknown set or when it is
	/// not played.
	/// </summary>
	public FAudioHelper PlaySoundSet (string name, float volume = 1f, float pitch = 1f, bool looping = false, bool selfDestruct = true)
	{
		FSoundSet soundSet = GetSoundSet (name);
		if (soundSet == null) {
			return null;
		}
		return soundSet.PlayAtPoint (Vector3.zero, volume * EffectVolume, pitch, looping, selfDestruct);
	}

	/// <summary>
	/// Plays the set at the point at the effects volume; null for an unknown set.
	/// </summary>
	public FAudioHelper PlaySoundSetAtPoint (string name, Vector3 position, float volume = 1f, float pitch = 1f, bool looping = false, bool selfDestruct = true)
	{
		FSoundSet soundSet = GetSoundSet (name);
		if (soundSet == null) {
			return null;
		}
		return soundSet.PlayAtPoint (position, volume * EffectVolume, pitch, looping, selfDestruct);
	}
}
