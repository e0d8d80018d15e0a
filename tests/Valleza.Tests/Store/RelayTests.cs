using UnityEngine;
using Xunit;

namespace Valleza.Tests.Store
{
	/// <summary>
	/// The plug-in relay that FApp's start sets up: the device's pause, focus and messages reach the game.
	/// </summary>
	public class RelayTests
	{
		[Fact]
		public void Pause_and_resume_reach_FApp_and_save_the_players_data ()
		{
			Engine.Restart ();
			Engine.StartApp ();
			FApp.PlayerData.TipIndex = 7;

			EngineLoop.Pause (true);
			Assert.Equal (7, FPlayerData.Load (FApp.PlayerData.Filename).TipIndex);

			// Back again, the server takes up its session from the main menu.
			EngineLoop.Pause (false);
			Assert.Contains (FApp.HUD.PageMainMenu, FApp.HUD.Pages);
		}

		[Fact]
		public void Facebook_and_ads_report_not_available ()
		{
			Engine.Restart ();
			Engine.StartApp ();
			Assert.False (FFacebook.IsLoggedIn ());
			Assert.Equal (string.Empty, FFacebook.AccessToken);
			Assert.False (FChartboost.Available);
			Assert.False (FChartboost.HasCachedInterstitial ("Default"));
			Assert.False (FChartboost.HasCachedMoreApps ());

			// The ad service's answer, relayed, takes the waiting page away.
			FApp.HUD.PushPage (FApp.HUD.PageWaitingForAd);
			Assert.Contains (FApp.HUD.PageWaitingForAd, FApp.HUD.Pages);
			FPluginRelay.Instance.ChartboostDidFailToLoadInterstitial ("Default");
			Engine.RunUntil (() => !FApp.HUD.Pages.Contains (FApp.HUD.PageWaitingForAd));
		}

		[Fact]
		public void Messages_and_links_reach_the_game_and_item_grants_with_a_bad_signature_are_refused ()
		{
			Engine.Restart ();
			Engine.StartApp ();
			FPluginRelay relay = FPluginRelay.Instance;

			// The native messages reach the game.
			relay.SetVersionString ("9.8.7");
			relay.SetBuildNumber ("42");
			Assert.Equal ("9.8.7", FVersionInfo.GetVersionString ());
			Assert.Equal (42, FVersionInfo.CoreBuildNumber);

			// Once the start is done, the game's own links are handled, others opened by the device.
			relay.HandleCustomURL ("valleza://AskToRate");
			Assert.StartsWith ("market://details?id=", Application.openedURL);
			relay.HandleCustomURL ("https://elsewhere.example/page");
			Assert.Equal ("https://elsewhere.example/page", Application.openedURL);

			// An item grant whose signature does not match is refused, and nothing is given.
			float gems = FApp.PlayerData.Resources.GetAmount (FApp.ResourceManager.ResourceIDs.Gems);
			Assert.False (FPluginRelay.ParseItemResponse ("<grant id=\"gift\" sig=\"0123\"><i name=\"GemsSmall\" amount=\"2\" /></grant>", "gift", "r1"));
			Assert.False (FPluginRelay.ParseItemResponse ("not xml", "gift", "r1"));
			Assert.Equal (gems, FApp.PlayerData.Resources.GetAmount (FApp.ResourceManager.ResourceIDs.Gems));
		}
	}
}
