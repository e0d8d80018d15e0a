/// <summary>
/// What loot is rolled for and requirements are checked against: the player and the level's
/// triggers.
/// </summary>
public class FLootContext
{
	public FPlayer Player { get; set; }
	public FTriggerManager Triggers { get; set; }

	public FLootContext ()
	{
	}

	public FLootContext (FPlayer player)
	{
		Player = player;
	}
}
