using UnityEngine;

/// <summary>
/// A tile of the terrain's grid: X along the world's x axis, Z along its z axis.
/// </summary>
public struct FPoint2
{
    public int X;
    public int Z;

    public FPoint2(int x, int z)
    {
        X = x;
        Z = z;
    }

    /// <summary>
    /// The tile that holds the world point.
    /// </summary>
    public FPoint2(Vector3 p)
    {
        X = Mathf.FloorToInt(p.x / FTerrain.cTerrainTileSize.x);
        Z = Mathf.FloorToInt(p.z / FTerrain.cTerrainTileSize.z);
    }

    /// <summary>
    /// The centre of the tile, on the ground.
    /// </summary>
    public Vector3 ToVector3()
    {
        return new Vector3((X + 0.5f) * FTerrain.cTerrainTileSize.x, 0f, (Z + 0.5f) * FTerrain.cTerrainTileSize.z);
    }
}
