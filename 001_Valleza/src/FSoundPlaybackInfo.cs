using System.Xml;

/// <summary>
/// How a sound set plays: the range its volume and pitch are picked from, and whether it is heard
/// from a place in the world, fading between the attenuation distances.
/// </summary>
public class FSoundPlaybackInfo
{
	public float MinVolume = 1f;
	public float MaxVolume = 1f;
	public float MinPitch = 1f;
	public float MaxPitch = 1f;
	public bool InWorld;
	public float MinAttenuateDistance = 1f;
	public float MaxAttenuateDistance = 500f;

	public void LoadXml (XmlElement root)
	{
		MinVolume = root.GetAttrib ("MinVolume", MinVolume);
		MaxVolume = root.GetAttrib ("MaxVolume", MaxVolume);
		MinPitch = root.GetAttrib ("MinPitch", MinPitch);
		MaxPitch = root.GetAttrib ("MaxPitch", MaxPitch);
		InWorld = root.GetAttrib ("InWorld", InWorld);
		MinAttenuateDistance = root.GetAttrib ("MinAttenuateDistance", MinAttenuateDistance);
		MaxAttenuateDistance = root.GetAttrib ("MaxAttenuateDistance", MaxAttenuateDistance);
	}

	public float GetVolume (float parentVolume)
	{
		return parentVolume * FRandom.Generic.RangeFloat (MinVolume, MaxVolume);
	}

	public float GetPitch (float parentPitch)
	{
		return parentPitch * FRandom.Generic.RangeFloat (MinPitch, MaxPitch);
	}
}
