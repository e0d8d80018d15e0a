/// <summary>
/// The small pause page over a battle.
/// </summary>
public class FPagePauseMini : FUIPage
{
	public FPagePauseMini (string name)
		: base (name)
	{
	}
}
