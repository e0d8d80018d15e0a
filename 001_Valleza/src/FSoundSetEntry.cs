using UnityEngine;
using System.Xml;

/// <summary>
/// One sound of a sound set: its clip, how often it is picked against the others, its own volume
/// and its length.
/// </summary>
public class FSoundSetEntry
{
	public string Clip;
	public int Weight = 1;
	public float Volume = 1f;
	public float Length = 1f;

	public bool LoadXml (XmlElement root)
	{
		Clip = root.GetAttrib ("Clip", string.Empty);
		Weight = root.GetAttrib ("Weight", Weight);
		Volume = root.GetAttrib ("Volume", Volume);
		Length = root.GetAttrib ("Length", Length);
		return FUtil.Valid (Clip) && Weight > 0;
	}

	/// <summary>
	/// Starts the clip on a new object at the position. With no audio device, where it is heard
	/// from changes nothing here.
	/// </summary>
	public FAudioHelper PlayAtPoint (Vector3 position, float volume, float pitch, bool looping, bool selfDestruct, bool inWorld, float minAttenuateDistance, float maxAttenuateDistance)
	{
		GameObject go = new GameObject ("Sound " + Clip);
		go.transform.position = position;
		FAudioHelper helper = go.AddComponent<FAudioHelper> ();
		helper.Play (Clip, volume * Volume, pitch, looping, selfDestruct, Length);
		return helper;
	}
}
