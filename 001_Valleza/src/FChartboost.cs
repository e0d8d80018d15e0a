using UnityEngine;

/// <summary>
/// FChartboost stub - Chartboost an optional item -- comment this out if you are using Chartboost
/// </summary>
public class FChartboost
{
	/// <summary>
	/// Always false, so callers should not expect adverts from this class.
	/// </summary>
	public static bool Available
	{
		get { return false; }
	}

	public static void Init() 
	{
	}

	public static void CacheInterstitial (string locationName)
	{
	}

	public static bool HasCachedInterstitial (string locationName)
	{	
		// Always false, so each query asks for a new cache, which does nothing here.
		bool hasCachedInterstitial = false;
		
		if (!hasCachedInterstitial)
		{
			CacheInterstitial (locationName);
		}
		
		return hasCachedInterstitial;
	}

	public static void ShowInterstitial (string locationName)
	{
	}

	public static void ShowMoreApps ()
	{
	}

	public static void CacheMoreApps ()
	{
	}

	public static bool HasCachedMoreApps()
	{
		return false;
	}
	
	public static void SetOkToShowInterstitials(bool ok)
	{
	}
	
	public static void didShowInterstitialEvent(string param)
	{
		// there is potential for the HUD to be null at this point if people
		// click on the Gold+ or Gold++ button too quickly after losing a battle
		if(FApp.HUD == null || FApp.HUD.PageWaitingForAd == null)
			return;
		
		FApp.HUD.PageWaitingForAd.CloseWaitingPage();
	}
	
	public static void didFailToLoadInterstitialEvent(string param)
	{
		if(FApp.HUD == null || FApp.HUD.PageWaitingForAd == null)
			return;
		
		FApp.HUD.PageWaitingForAd.CloseWaitingPage();
	}


	private static void didFinishInterstitialEvent( string param )
	{
		CacheInterstitial(param);
	}
	

	private static void didFinishMoreAppsEvent( string param )
	{
		CacheMoreApps();
	}

}
