/// <summary>
/// The page on which the player lays out a battleground.
/// </summary>
public class FPageBattlegroundEditor : FUIPage
{
	public FPageBattlegroundEditor (string name)
		: base (name)
	{
	}
}
