/// <summary>
/// A hero that will come back to its player: its type and age, and the time it waits until it
/// spawns; SpawnOrder is the badge that shows it meanwhile.
/// </summary>
public class FHeroRespawn
{
	public FItemType HeroType { get; protected set; }

	public int Age { get; protected set; }

	public float RespawnTime { get; protected set; }

	public float Elapsed { get; protected set; }

	public int SpawnOrder { get; set; }

	public bool Spawned { get; set; }

	/// <summary>
	/// The share of the wait gone by, 1 when it is over.
	/// </summary>
	public float GetProgress ()
	{
		return RespawnTime > 0 ? Elapsed / RespawnTime : 1f;
	}
}
