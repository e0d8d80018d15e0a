/// <summary>
/// Abstract item type IDs by role; -1 marks a role that no abstract type in the file has.
/// </summary>
public class FAbstractTypeIDCollection
{
	public int Building = -1;
	public int Cache = -1;
	public int Birds = -1;
	public int CollectionSite = -1;
	public int FarmBuilding = -1;
	public int SquadBuildSite = -1;
	public int SquadBuildSiteLoose = -1;
	public int SquadControlPoint = -1;
	public int Stunnable = -1;
}
