/// <summary>
/// The shape a facet node hands the render layer: four vertices to a quad.
/// </summary>
public class FFacetType
{
	public static readonly FFacetType Quad = new FFacetType("Quad", 4);

	public string Name;
	public int VertsPerFacet;

	public FFacetType(string name, int vertsPerFacet)
	{
		Name = name;
		VertsPerFacet = vertsPerFacet;
	}
}
