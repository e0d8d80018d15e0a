using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts the game: the one component that the engine runs first, and through which the game's
/// parts reach each other.
/// </summary>
public class FApp : MonoBehaviour
{
	public static FApp Instance;

	/// <summary>
	/// The game's pages, on Futile's stage.
	/// </summary>
	public static FHUD HUD;

	/// <summary>
	/// The config and the tables read from it are read once a run, however often the engine starts FApp.
	/// </summary>
	static bool mConfigRead;
	static List<PurchaseCompleteEventData> mUntoldPurchases;

	// The game's definitions and the player's data.
	public static FResourceManager ResourceManager;
	public static FItemTypeManager ItemTypeManager;
	public static FCardManager CardManager;
	public static FCivManager CivManager;
	public static FCampaignManager CampaignManager;
	public static FUpgradeManager UpgradeManager;
	public static FBuildManager BuildManager;
	public static FDefenseManager DefenseManager;
	public static FLootTableManager LootTableManager;
	public static FSoundManager SoundManager;
	public static FVanityManager VanityManager;
	public static FServerTunedVariableManager ServerTunedVariableManager;
	public static FPlayerVariables PlayerVariables;
	public static FPlayerData PlayerData;
	public static FStoreManager StoreManager;
	/// <summary>
	/// The guild season that the server session reports.
	/// </summary>
	public static FGuildRewardManager GuildRewardManager = new FGuildRewardManager ();

	/// <summary>
	/// The running level; null between levels.
	/// </summary>
	public static FWorld World;

	/// <summary>
	/// Set once the assets, and with them the atlases, are loaded.
	/// </summary>
	public static bool AtlasManagerLoaded;

	/// <summary>
	/// The time the server's session started, by the server's clock.
	/// </summary>
	public static DateTime InitTime;

	static TimeSpan mUtcOffset;

	/// <summary>
	/// The time now by the server's clock once the server has set it, else the device's.
	/// </summary>
	public static DateTime UtcNow {
		get { return DateTime.UtcNow + mUtcOffset; }
		set { mUtcOffset = value - DateTime.UtcNow; }
	}

	void Awake ()
	{
		Instance = this;
		DontDestroyOnLoad (gameObject);
	}

	void Start ()
	{
		// Sets the analytics pipeline going: its queues, schedulers and senders.
		ValviLixInit analytics = MonoSingleton<ValviLixInit>.inst;

		// The node framework: the screen and its stage, the atlases and the fonts, and the touches.
		gameObject.AddComponent<Futile> ().Init (1f);
		Futile.AtlasManager.LoadFontStyles (FUtil.LoadXmlAsset ("Data/FontStyles"));

		// The queue that destroys and disposes what other threads hand it, on the next frame.
		FDelayedDestroyQueue.Init ();

		// The settings, then the analytics buckets.
		ReadConfig ();

		// The cache of downloads, kept under the engine's data path.
		FDownloadManager.Init ();

		// The definitions and the profiles, once a run; then the active profile's player.
		bool firstStart = ResourceManager == null;
		if (firstStart) {
			LoadDefinitions ();
			FProfileManager.Init ();
		}
		// The relay for the device's messages: pause, focus, links, the native plug-ins' callbacks, and a save
		// file changed by hand, which the player's data raises as it loads.
		FPluginRelay.Init ();
		ReloadPlayerData ();
		UpgradeManager.ApplyOwnedUpgrades (PlayerData);
		if (firstStart) {
			FTipManager.Init ();
		}

		// The ads and Facebook.
		FChartboost.Init ();
		FFacebook.Init (FConfig.FacebookAppID);

		// The store: the app store's packs and the game's store items.
		FIAPManager.Init ("Data/IAPPacks");
		StoreManager = FStoreManager.CreateFromXmlFile ("Data/StoreItems");
		Debug.Log ("FApp: relay, ads and Facebook set up; store: " + FIAPManager.Packs.Count + " packs, " + StoreManager.StoreItems.Count + " categories of items");

		// The session with the game's server: signs in, then fetches the player's context.
		Valleza.Server.FServer.EstablishedSession -= LogSession;
		Valleza.Server.FServer.EstablishedSession += LogSession;
		// A purchase the store completes is told to the server, with its receipt, once the session is established:
		// the session's start drops what was sent before.
		mUntoldPurchases = new List<PurchaseCompleteEventData> ();
		FStorekit.PurchaseCompleteEvent -= TellServerOfPurchase;
		FStorekit.PurchaseCompleteEvent += TellServerOfPurchase;
		Valleza.Server.FServer.EstablishedSession -= TellUntoldPurchases;
		Valleza.Server.FServer.EstablishedSession += TellUntoldPurchases;
		Valleza.Server.FServer.Init ();
		Valleza.Server.FServer.Startup ();
		// The billing, once a purchase can be told: one it gives back at once is told like any other.
		FStorekit.Init ();

		// The HUD, which shows the loading page while the assets load.
		HUD = new FHUD ();
		Futile.stage.AddChild (HUD);
		HUD.PushPage (HUD.PageLoading);
		Debug.Log ("FApp: HUD on the stage, loading page shown");
		Valleza.Server.FServer.HUDAvailable ();

		StartCoroutine (LoadAssets ());
	}

	/// <summary>
	/// Reads the settings, then the analytics buckets, once a run.
	/// </summary>
	public static void ReadConfig ()
	{
		if (!mConfigRead) {
			mConfigRead = true;
			FConfig.Init (FUtil.LoadTextAsset ("Config"));
			FBucketer.Init ("Data/Buckets");
			Debug.Log ("FApp: config read");
		}
	}

	static void LogSession ()
	{
		Debug.Log ("FApp: signed in to the game's server, the player's context received (" + Valleza.Server.FServer.Auth.DisplayName + ")");
	}

	static void TellServerOfPurchase (PurchaseCompleteEventData data, bool fakePurchase)
	{
		mUntoldPurchases.Add (data);
		if (Valleza.Server.FServer.HaveEstablished) {
			TellUntoldPurchases ();
		}
	}

	static void TellUntoldPurchases ()
	{
		foreach (PurchaseCompleteEventData data in mUntoldPurchases) {
			Valleza.Server.FServer.Player.PurchaseGems (data);
		}
		mUntoldPurchases.Clear ();
	}

	/// <summary>
	/// Creates the managers and loads each from its file in Resources/Data, in the order they need
	/// each other.
	/// </summary>
	static void LoadDefinitions ()
	{
		ResourceManager = FResourceManager.CreateFromXmlFile ("Data/Resources");
		FCustomizationManager.Init ();
		ItemTypeManager = FItemTypeManager.CreateFromXmlFile ("Data/ItemTypes");
		ServerTunedVariableManager = new FServerTunedVariableManager ();
		CardManager = FCardManager.CreateFromXmlFile ("Data/Cards");
		CivManager = FCivManager.CreateFromXmlFile ("Data/Civs");
		LootTableManager = FLootTableManager.CreateFromXmlFile ("Data/LootTables");
		DefenseManager = FDefenseManager.CreateFromXmlFile ("Data/Defenses");
		BuildManager = FBuildManager.CreateFromXmlFile ("Data/Buildables", DefenseManager);
		UpgradeManager = FUpgradeManager.CreateFromXmlFile ("Data/Upgrades");
		CampaignManager = FCampaignManager.CreateFromXmlFile ("Data/Campaign");
		SoundManager = FSoundManager.CreateFromXmlFile ("Data/SoundSets");
		VanityManager = FVanityManager.CreateFromXmlFile ("Data/Vanity");
		PlayerVariables = FPlayerVariables.CreateFromXmlFile ("Data/PlayerVariables");
		FAchievementManager.Init ("Data/Achievements");
		FAnimDefManager.Init ();
		FGOTreeManager.Init ();
		FImpactEffectManager.Init ();
		Debug.Log ("FApp: definitions loaded: " + ResourceManager.ResourceTypes.Count + " resources, "
			+ ItemTypeManager.Types.Count + " item types, " + CardManager.Cards.Count + " cards, "
			+ CivManager.GetNumberCivs () + " civs, " + CampaignManager.NumberLevels + " campaign levels, "
			+ UpgradeManager.Upgrades.Count + " upgrades, " + FAchievementManager.Achievements.Count + " achievements");
	}

	/// <summary>
	/// Loads the active profile's data, or creates a new player's when there is none, and sets its
	/// resource caps.
	/// </summary>
	/// <summary>
	/// The campaign level of the running world; null between levels.
	/// </summary>
	public static FCampaignLevel GetCurrentWorldLevel ()
	{
		return World != null ? World.CampaignLevel : null;
	}

	public static void ReloadPlayerData ()
	{
		string filename = FProfileManager.ActiveProfile.Filename;
		PlayerData = FPlayerData.Load (filename);
		bool created = PlayerData == null;
		if (created) {
			PlayerData = FPlayerData.Create (filename);
		}
		PlayerData.Resources.CalculateMaximums (PlayerData.LevelInfo, PlayerData);
		Debug.Log ("FApp: player data " + (created ? "created" : "loaded") + " from " + filename + " (player " + PlayerData.PlayerGuid + ")");
	}

	/// <summary>
	/// Drops what the last player's data set up: their owned upgrades and customization choices.
	/// </summary>
	public static void ResetUpgradeableData ()
	{
		FCustomizationManager.ResetPlayerData ();
		UpgradeManager.Reset ();
	}

	void Update ()
	{
		if (PlayerData != null && (PlayerData.NeedSave || PlayerData.QueuedSave)) {
			PlayerData.RealSave ();
		}
	}

	/// <summary>
	/// The game goes to the background: the player's data is written now, as the device may end the game
	/// there.
	/// </summary>
	public static void WillResignActive ()
	{
		if (PlayerData != null) {
			PlayerData.Save (true);
		}
	}

	/// <summary>
	/// The game is back from the background: the server session may have lapsed meanwhile, so the
	/// server takes it up again from the main menu.
	/// </summary>
	public static void DidBecomeActive ()
	{
		Valleza.Server.FServer.Resume ();
	}

	/// <summary>
	/// The native side saved the app's settings: they are read again.
	/// </summary>
	public static void ConfigSaved ()
	{
		FConfig.Init (FUtil.LoadTextAsset ("Config"));
	}

	/// <summary>
	/// Logs a named event, with no data, in the analytics pipeline.
	/// </summary>
	public static void TrackEvent (string name)
	{
		MonoSingleton<ValviLixInit>.inst.LogAnalyticsRecord (new ValviLix.Analytics.AnalyticsRecord (name));
	}

	/// <summary>
	/// Downloads the asset bundles that the manifest names; the assets in Resources are there from the start.
	/// </summary>
	IEnumerator LoadAssets ()
	{
		yield return StartCoroutine (FAssetBundleManager.Init ("Data/AssetBundles"));
		Debug.Log ("FApp: assets " + FAssetBundleManager.State);
		AtlasManagerLoaded = true;
		FFPSGraph.Enable (FConfig.ShowFPSGraph);
		// The main menu comes in under the loading page, which then leaves.
		if (HUD.PageMainMenu == null) {
			HUD.PageMainMenu = new FPageMainMenu ("MainMenu");
		}
		HUD.PushPageUnder (HUD.PageMainMenu, HUD.PageLoading);
		HUD.PopPage (HUD.PageLoading);
		Debug.Log ("FApp: loading page leaves for the main menu");

		// The game is ready: links that came in while it started are handled now.
		FPluginRelay.Instance.AppInitComplete ();
	}
}
