using System.Collections;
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

		// The HUD, which shows the loading page while the game loads.
		HUD = new FHUD ();
		Futile.stage.AddChild (HUD);
		//XX HUD.PushPage (HUD.PageLoading);

		// The queue that destroys and disposes what other threads hand it, on the next frame.
		FDelayedDestroyQueue.Init ();

		// The settings, then the analytics buckets.
		if (!mConfigRead) {
			mConfigRead = true;
			FConfig.Init (FUtil.LoadTextAsset ("Config"));
			FBucketer.Init ("Data/Buckets");
			Debug.Log ("FApp: config read");
		}

		StartCoroutine (LoadAssets ());
	}

	/// <summary>
	/// Downloads the asset bundles that the manifest names; the assets in Resources are there from the start.
	/// </summary>
	IEnumerator LoadAssets ()
	{
		yield return StartCoroutine (FAssetBundleManager.Init ("Data/AssetBundles"));
		Debug.Log ("FApp: assets " + FAssetBundleManager.State);
		//XX HUD.PopPage (HUD.PageLoading);
	}
}
