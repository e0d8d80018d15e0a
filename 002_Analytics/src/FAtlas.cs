using System.Collections.Generic;

/// <summary>
/// A texture's worth of named elements.
/// </summary>
public class FAtlas
{
	public string Name;
	public int Index;
	public List<FAtlasElement> Elements = new List<FAtlasElement>();

	public FAtlas(string name, int index)
	{
		Name = name;
		Index = index;
	}
}
