using System.Xml;

/// <summary>
/// A loading-screen tip: its number in the tips file and its text, found in the strings as
/// prefix.Name.
/// </summary>
public class FTip
{
	public FTip (int id)
	{
		ID = id;
	}

	public int ID { get; protected set; }
	public string Name { get; protected set; }
	public string Details { get; protected set; }

	public bool ReadXml (XmlElement root, string prefix)
	{
		Name = root.GetAttrib ("Name", string.Empty);
		if (!FUtil.Valid (Name)) {
			return false;
		}
		Details = FLoc.GetString (prefix + "." + Name);
		return true;
	}
}
