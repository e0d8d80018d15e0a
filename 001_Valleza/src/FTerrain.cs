using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The ground of a level: a grid of SizeX by SizeZ tiles from the world's origin, some of them
/// blocked. Finds paths around the blocked tiles for the squads and units that walk.
/// </summary>
public class FTerrain
{
    public static readonly Vector3 cTerrainTileSize = new Vector3(2f, 0f, 2f);
    public static readonly Vector3 cTerrainChunkSize = new Vector3(16f, 0f, 16f);

    public int SizeX { get; protected set; }
    public int SizeZ { get; protected set; }

    protected bool[,] mBlocked;

    public FTerrain(int sizeX, int sizeZ)
    {
        SizeX = Mathf.Max(1, sizeX);
        SizeZ = Mathf.Max(1, sizeZ);
        mBlocked = new bool[SizeX, SizeZ];
    }

    /// <summary>
    /// Reads the size and the blocked rectangles: &lt;Terrain SizeX="32" SizeZ="32"&gt;&lt;Blocked X="4" Z="4" Width="2" Height="3"/&gt;.
    /// </summary>
    public static FTerrain CreateFromXml(XmlElement root)
    {
        if (root == null)
        {
            return new FTerrain(32, 32);
        }
        FTerrain terrain = new FTerrain(root.GetAttrib("SizeX", 32), root.GetAttrib("SizeZ", 32));
        foreach (XmlElement blocked in root.SelectNodes("Blocked"))
        {
            int x = blocked.GetAttrib("X", 0);
            int z = blocked.GetAttrib("Z", 0);
            for (int i = x; i < x + blocked.GetAttrib("Width", 1); ++i)
            {
                for (int j = z; j < z + blocked.GetAttrib("Height", 1); ++j)
                {
                    terrain.SetBlocked(new FPoint2(i, j), true);
                }
            }
        }
        return terrain;
    }

    public void SetBlocked(FPoint2 tile, bool blocked)
    {
        if (IsOnMap(tile))
        {
            mBlocked[tile.X, tile.Z] = blocked;
        }
    }

    public bool IsOnMap(FPoint2 tile)
    {
        return tile.X >= 0 && tile.Z >= 0 && tile.X < SizeX && tile.Z < SizeZ;
    }

    /// <summary>
    /// Flying types pass over every tile of the map.
    /// </summary>
    public bool IsPassable(FPoint2 tile, FItemType type)
    {
        if (!IsOnMap(tile))
        {
            return false;
        }
        return !mBlocked[tile.X, tile.Z] || (type != null && type.Flying);
    }

    public void GetTerrainExtents(out float west, out float east, out float south, out float north)
    {
        west = 0f;
        south = 0f;
        east = SizeX * cTerrainTileSize.x;
        north = SizeZ * cTerrainTileSize.z;
    }

    /// <summary>
    /// The passable tile nearest to the given one, searched in growing rings; the tile itself,
    /// clamped to the map, when none is passable.
    /// </summary>
    public FPoint2 FindClosestPassableTile(FPoint2 tile, FItemType type)
    {
        tile.X = Mathf.Clamp(tile.X, 0, SizeX - 1);
        tile.Z = Mathf.Clamp(tile.Z, 0, SizeZ - 1);
        int maxRing = Mathf.Max(SizeX, SizeZ);
        for (int ring = 0; ring < maxRing; ++ring)
        {
            for (int i = -ring; i <= ring; ++i)
            {
                for (int j = -ring; j <= ring; ++j)
                {
                    if (Mathf.Abs(i) != ring && Mathf.Abs(j) != ring)
                    {
                        continue;
                    }
                    FPoint2 p = new FPoint2(tile.X + i, tile.Z + j);
                    if (IsPassable(p, type))
                    {
                        return p;
                    }
                }
            }
        }
        return tile;
    }

    /// <summary>
    /// Fills path with the way from start to end: straight when nothing blocks the line, else
    /// through the centres of the tiles an A* search finds. The last waypoint is end itself, or
    /// the centre of the nearest passable tile when end is blocked. False when no way exists.
    /// </summary>
    public bool FindPath(Vector3 start, Vector3 end, FItemType type, FPath path)
    {
        path.Clear();
        FPoint2 from = new FPoint2(start);
        FPoint2 to = new FPoint2(end);
        if (!IsPassable(to, type))
        {
            to = FindClosestPassableTile(to, type);
            end = to.ToVector3();
        }
        path.AddWaypoint(start);
        if (!IsPassable(from, type) || IsLineClear(start, end, type))
        {
            path.AddWaypoint(end);
            return true;
        }

        Dictionary<int, int> cameFrom = new Dictionary<int, int>();
        Dictionary<int, float> cost = new Dictionary<int, float>();
        List<int> open = new List<int>();
        int startKey = from.X + from.Z * SizeX;
        int endKey = to.X + to.Z * SizeX;
        cost[startKey] = 0f;
        open.Add(startKey);
        while (open.Count > 0)
        {
            int best = 0;
            for (int i = 1; i < open.Count; ++i)
            {
                if (cost[open[i]] + Heuristic(open[i], endKey) < cost[open[best]] + Heuristic(open[best], endKey))
                {
                    best = i;
                }
            }
            int current = open[best];
            open.RemoveAt(best);
            if (current == endKey)
            {
                List<Vector3> points = new List<Vector3>();
                for (int key = cameFrom.ContainsKey(current) ? cameFrom[current] : startKey; key != startKey; key = cameFrom[key])
                {
                    points.Insert(0, new FPoint2(key % SizeX, key / SizeX).ToVector3());
                }
                foreach (Vector3 p in points)
                {
                    path.AddWaypoint(p);
                }
                path.AddWaypoint(end);
                return true;
            }
            for (int dx = -1; dx <= 1; ++dx)
            {
                for (int dz = -1; dz <= 1; ++dz)
                {
                    FPoint2 next = new FPoint2(current % SizeX + dx, current / SizeX + dz);
                    if ((dx == 0 && dz == 0) || !IsPassable(next, type))
                    {
                        continue;
                    }
                    // No corner cutting: a diagonal step needs both sides free.
                    if (dx != 0 && dz != 0 && (!IsPassable(new FPoint2(current % SizeX + dx, current / SizeX), type) ||
                                               !IsPassable(new FPoint2(current % SizeX, current / SizeX + dz), type)))
                    {
                        continue;
                    }
                    int nextKey = next.X + next.Z * SizeX;
                    float nextCost = cost[current] + ((dx != 0 && dz != 0) ? 1.414f : 1f);
                    float oldCost;
                    if (cost.TryGetValue(nextKey, out oldCost) && oldCost <= nextCost)
                    {
                        continue;
                    }
                    cost[nextKey] = nextCost;
                    cameFrom[nextKey] = current;
                    if (!open.Contains(nextKey))
                    {
                        open.Add(nextKey);
                    }
                }
            }
        }
        path.Clear();
        return false;
    }

    protected float Heuristic(int a, int b)
    {
        int dx = a % SizeX - b % SizeX;
        int dz = a / SizeX - b / SizeX;
        return Mathf.Sqrt(dx * dx + dz * dz);
    }

    /// <summary>
    /// Samples the line every half tile.
    /// </summary>
    public bool IsLineClear(Vector3 start, Vector3 end, FItemType type)
    {
        Vector3 delta = end - start;
        delta.y = 0f;
        int steps = Mathf.CeilToInt(delta.magnitude / (cTerrainTileSize.x * 0.5f));
        for (int i = 1; i <= steps; ++i)
        {
            if (!IsPassable(new FPoint2(start + delta * ((float)i / steps)), type))
            {
                return false;
            }
        }
        return true;
    }
}
