/*
 * Holds a buildable type and level; both constructors go through Initialize, one taking the values
 * directly and one copying them from an FLevelInfo.
 */
using UnityEngine;

public class FBuildingInfo
{
	public FBuildingInfo(string buildableType, int level)
	{
		Initialize(buildableType, level);
	}
	
	public FBuildingInfo(FLevelInfo info)
	{
		// A null info throws here, before Initialize runs.
		Initialize( info.AggregateBuildableType, info.BuildableLevel );
	}
	
	public int BuildableLevel { get; set; }
	public string AggregateBuildableType { get; set; }
	
	protected void Initialize(string buildableType, int level)
	{
		BuildableLevel = level;
		AggregateBuildableType = buildableType;
	}
	
}
