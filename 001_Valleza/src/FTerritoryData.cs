using System.Xml;

/// <summary>
/// A level's territory on the campaign map: whether it is a story level, or a story level that is
/// also a town.
/// </summary>
public class FTerritoryData
{
	public string Name { get; set; }
	public bool StoryLevel { get; set; }
	public bool StoryTownHybrid { get; set; }

	public bool LoadXml (XmlElement root)
	{
		Name = root.GetAttrib ("Name", string.Empty);
		StoryLevel = root.GetAttrib ("StoryLevel", false);
		StoryTownHybrid = root.GetAttrib ("StoryTownHybrid", false);
		return true;
	}
}
