/// <summary>
/// A count the game keeps of what the player has done, such as defensive battles won.
/// </summary>
public class FStat
{
	public static readonly FStat DefensiveBattlesWon = new FStat ("DefensiveBattlesWon");

	public FStat (string name)
	{
		Name = name;
	}

	public string Name { get; private set; }

	public int Value { get; private set; }

	public void Add (int amount)
	{
		Value += amount;
	}
}
