using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Valleza.Server;
using Prime31;
using com.adjust.sdk;

public class FFacebook
{
	protected static string mAppID = null;
	protected static bool mLoggingIn = false;
	protected static bool mReauthPending = false;
	
	public static bool LoginPopupActive = false;
	
	protected static FPageOkDialog mWaitDialog = null;
	
	protected static string mFacebookIDsJson = null;
	
	#region Properties
	public static string AppID
	{
		get { return mAppID; }
	}
	
	public static bool LoggingIn
	{
		get { return mLoggingIn; }
	}
	
	public static bool ReauthPending
	{
		get { return mReauthPending; }
	}

	public static string FacebookIDsJson
	{
		get { return mFacebookIDsJson; }
	}
	
	public static string AccessToken
	{
		get { return FacebookCombo.getAccessToken(); }
	}
	#endregion
	
    [Conditional("DEBUG_FACEBOOK")]
    public static void Log(string str)
    {
#if (TRACE)
        FLog.Log ("Facebook", str);
#endif
	}

    public static void Init(string appID)
    {
        if (FConfig.DisableFacebook)
        {
            return;
        }

        mAppID = appID;

#if UNITY_IPHONE || UNITY_ANDROID
		FacebookManager.sessionOpenedEvent += SessionOpened;
		FacebookManager.loginFailedEvent += LoginFailed;
#endif
    }

	public static void Login()
	{
        if (FConfig.DisableFacebook)
        {
            return;
        }

        if (!FServer.HaveEstablished)
        {
            return;
        }

		if (mLoggingIn)
		{
			return;
		}

		mLoggingIn = true;

#if (UNITY_IPHONE || UNITY_ANDROID)
        FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.ForceDialogAuth);

		LoginPopupActive = true;
        FacebookCombo.login();
#endif

	}
	
	public static System.Collections.IEnumerator HackyTestWait (float waitTime, Action onComplete)
	{
		yield return new WaitForSeconds(waitTime);
		if (onComplete != null)
		{
			onComplete();
		}
	}

	public static void Logout()
	{

		if (FConfig.DisableFacebook)
		{
            return;
		}

#if (UNITY_IPHONE || UNITY_ANDROID)
        FacebookCombo.logout();
#endif

		if (FApp.HUD != null)
		{
			if (FApp.HUD.PageMainMenu == null)
			{
				FApp.HUD.PageMainMenu = new FPageMainMenu ("MainMenu");
				FApp.HUD.PageMainMenu.Initialize ();
			}
			FServer.Client.ClearSession();
			FApp.HUD.PageMainMenu.HandleConnectionLost(FServer.ConnectionLostReason.ReestablishRequested, true);
		}
	}

    public static void SessionOpened()
    {
        var wasLoggingIn = mLoggingIn;

        mLoggingIn = false;

#if (UNITY_IOS || UNITY_ANDROID)

        if (!FacebookCombo.isSessionValid())
        {
            return;
        }

        LoginPopupActive = false;

        if (FApp.HUD != null && FApp.HUD.PageOptions != null)
        {
            FApp.HUD.PageOptions.UpdateFacebookButton();
        }

        if (Adjust.isEnabled())
        {
            AdjustEvent adjustEvent = new AdjustEvent("YOUR_ADJUST_EVENT_TOKEN");
            Adjust.trackEvent(adjustEvent);
        }

        if (wasLoggingIn)
        {
            if (FServer.HaveEstablished)
            {
                FServer.LinkFacebookOrReestablish(null);
            }
            else
            {
                FServer.LinkFacebookOrReestablish(null);
            }
        }
#endif
    }
	
	public static bool IsLoggedIn()
	{
		if (FConfig.DisableFacebook)
		{
			return false;
		}
		return FacebookCombo.isSessionValid();
	}

	public static void LoginFailed(P31Error error)
	{
		mLoggingIn = false;
		LoginPopupActive = false;
	}	
}
