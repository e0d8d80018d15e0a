/// <summary>
/// The page that lists the player's recipes.
/// </summary>
public class FPageInventory : FUIPage
{
	public FPageInventory (string name)
		: base (name)
	{
	}
}
