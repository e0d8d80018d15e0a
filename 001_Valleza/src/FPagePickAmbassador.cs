/// <summary>
/// The page on which the player picks an ambassador from the slots it lists.
/// </summary>
public class FPagePickAmbassador : FUIPage
{
	public FPagePickAmbassador (string name)
		: base (name)
	{
	}

	public void Close ()
	{
		FApp.HUD.PopPage (this);
	}
}
