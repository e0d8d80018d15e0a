/// <summary>
/// The page shown while the game is paused.
/// </summary>
public class FPagePause : FUIPage
{
	public FPagePause (string name)
		: base (name)
	{
	}
}
