/// <summary>
/// The page shown while an ad is awaited; it leaves when the ad service answers.
/// </summary>
public class FPageWaitingForAd : FUIPage
{
	public FPageWaitingForAd (string name)
		: base (name)
	{
		DarkenLowerPages = true;
	}

	public void CloseWaitingPage ()
	{
		FApp.HUD.PopPage (this);
	}
}
