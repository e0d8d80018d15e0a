/*
 * Bridges Unity application events and incoming messages to game systems through one persistent
 * component. Init creates the hidden object and the static Instance, which the static screenshot
 * and bug-report helpers need; it also hooks the save-file bad-hash event and reads the build
 * branch. Custom URLs arriving before AppInitComplete are queued and replayed once it runs. An
 * item link sends a nonce-tagged request, and ParseItemResponse grants IAP packs only when the
 * returned SHA-1 signature over salt, id, nonce and items matches.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using P31;

public class FPluginRelay : MonoBehaviour
{
	/// <summary>
	/// Set by Init only while playing; ReportBug and TakeScreenshot dereference it.
	/// </summary>
	public static FPluginRelay Instance;

	/// <summary>
	/// False until AppInitComplete; while false, HandleCustomURL stores URLs in mPendingURLs
	/// instead of handling them.
	/// </summary>
	protected bool mReadyForURLs;
	protected List<string> mPendingURLs = new List<string>();
	/// <summary>
	/// Set by BadHashEvent when FSaveFile raises its bad-hash event; nothing here clears it.
	/// </summary>
	public bool BadHashHackFlag;

	#region Init

	public static void Init()
	{
		// The GameObject survives scene loads, so this component keeps receiving Update and
		// application callbacks for the whole run.
		if (Application.isPlaying)
		{
			GameObject go = new GameObject("zPluginRelay");
			DontDestroyOnLoad(go);
			Instance = go.AddComponent<FPluginRelay>();

			FSaveFile.BadHashEvent += Instance.BadHashEvent;
		}

		// Runs even outside play mode; a missing Branch asset leaves FVersionInfo.Branch
		// unchanged.
		TextAsset branch = FAssetBundleManager.Get<TextAsset>("Data/Branch");
		if (branch != null)
		{
			FVersionInfo.Branch = branch.text.Trim();
		}
	}

	public void BadHashEvent()
	{
		BadHashHackFlag = true;
	}

	#endregion Init

	#region MonoBehaviour

	public void Update()
	{
		// Flush player data.
		if (FApp.Instance != null && FApp.PlayerData != null)
		{
			// Checked every frame, so a save flagged anywhere is written on the next Update.
			if (FApp.PlayerData.NeedSave || FApp.PlayerData.QueuedSave)
			{
				FApp.PlayerData.RealSave();
			}
		}
	}

	#endregion MonoBehaviour

	#region MonoBehaviour Callbacks

	public void OnApplicationPause(bool pause)
	{
		// GetSocial windows are closed on both pause and resume; resuming also reloads the UI
		// configuration before notifying FApp.
		if (pause)
		{
			FGetSocial.GetSocialHelper.CloseGetSocialWindows();
			FApp.WillResignActive();
		}
		else
		{
			FGetSocial.GetSocialHelper.CloseGetSocialWindows();
			FGetSocial.DefaultUiConfiguration.Load();
			FApp.DidBecomeActive();
		}
	}

	public void OnApplicationFocus(bool focus)
	{
		// Local notifications are cancelled while the app has focus and scheduled again when it
		// loses focus.
		if (focus)
		{
			FLocalNotifications.CancelAll();
		}
		else
		{
			FLocalNotifications.ScheduleLocalNotifications();
		}
	}

	#endregion

	#region AnotherRabbitHay

	public void NewsUpdated(string newsJSON)
	{
	}

	public void SetVersionString(string versionStr)
	{
		FVersionInfo.SetVersionString(versionStr);
	}

	public void FAppConfigSaved(string unused)
	{
		FApp.ConfigSaved();
	}

	public void SetBuildNumber(string buildNumberStr)
	{
		FVersionInfo.SetBuildNumber(buildNumberStr);
	}

	#endregion AnotherRabbitHay

	#region Native Callbacks

	// URL is in the form of:
	// valleza://[path]
	// where path is one of:
	// AskToRate
	// Items/ID
	//
	public void HandleCustomURL(string url)
	{
		// URLs are held until AppInitComplete so they are not handled before the game is set up.
		if (!mReadyForURLs)
		{
			mPendingURLs.Add(url);
			return;
		}

		string path = null;
		if (url.StartsWith("valleza://"))
		{
			path = url.TrimPrefix("valleza://");
		}
		else if (url.StartsWith("http://app.studio.example/"))
		{
			path = url.TrimPrefix("http://app.studio.example/");
		}
		
		// A null path means neither prefix matched, and only then is the URL passed to
		// Application.OpenURL; a recognised prefix with an unknown path does nothing.
		if (path != null)	// Don't use IsValid because the Bck test has a path on it.
		{
			if (path == "AskToRate")
			{
				FAdManager.ShowUserRateDialog();
				return;
			}
			
			if (path.StartsWith("Items/"))
			{
				string id = path.TrimPrefix("Items/");
				FApp.TrackEvent("ItemsURL");
				
				// Four random bytes taken mod Int32.MaxValue - 1 give a non-negative int; hashing
				// it with the player GUID yields the r value that the grant signature must cover,
				// tying the response to this request.
				byte[] nonceBytes = new byte[4];
				using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
					rng.GetBytes(nonceBytes);
				int nonce = (int)(BitConverter.ToUInt32(nonceBytes, 0) % (uint)(Int32.MaxValue - 1));
				string random = FUtil.SHA1HashToString(string.Format("{0}{1}", nonce.ToString(), FApp.PlayerData.PlayerGuid));
				
				string reqUrl = string.Format("https://items.studio.example/grant/?id={0}&app=Valleza&r={1}", id, random);
				try
				{
					HTTP.Request theRequest = new HTTP.Request("GET", reqUrl);
					// The response is checked asynchronously by ParseItemResponse; if building or
					// sending the request throws, the exception is swallowed and nothing is
					// granted.
					theRequest.Send( (response) => { ParseItemResponse(response.Text, id, random); });
				}
				catch (Exception)
				{
					return;
				}
			}
			return;
		}
		
		// We handle game-specific URLs above.
		Application.OpenURL(url);
	}

	protected static void HandleGameUri(Uri uri)
	{
	}

	/// <summary>
	/// Returns true only when the signature matches and a HUD exists to show the dialog; without a
	/// HUD items are still granted but false is returned. Exceptions return false, leaving any
	/// packs already applied in place.
	/// </summary>
	public static bool ParseItemResponse(string text, string id, string random)
	{
		if (string.IsNullOrEmpty (text))
			return false;
		XmlDocument doc = new XmlDocument ();
		// Keeps the parser from resolving external resources referenced by the response.
		doc.XmlResolver = null;
		try
		{
			doc.LoadXml(text);
			
			XmlElement root = doc.DocumentElement;
			if (root == null)
				return false;
			if (root.Name != "grant")
				return false;
			// <grant sig="signature of id + random + items">
			
			string sig = root.GetAttrib("sig");
			if (string.IsNullOrEmpty(sig))
				return false;
			string receivedId = root.GetAttrib("id");
			if (string.IsNullOrEmpty (receivedId))
				return false;
			// The grant must name the same id that was requested.
			if (id != receivedId)
				return false;

			// We'll need the salt to do this.
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(cSlightlyObfuscatedSalt);
			for (int i=0; i<bytes.Length; i++)
			{
				bytes[i] = (byte)(((int)bytes[i]) - cObfuscator[i % cObfuscator.Length]);
			}
			string salt = System.Text.Encoding.UTF8.GetString(bytes);
			string toHash = salt + id + random;
			
			string grantedItemsMessage = string.Empty;
			bool firstItem = true;

			// 	<i name="itemname" amount="123" />
			foreach (XmlNode node in root.ChildNodes)
			{
				if (node.NodeType != XmlNodeType.Element)
					continue;
				XmlElement ele = node as XmlElement;
				
				string name = ele.GetAttrib("name");
				if (name == null)
					continue;
				int amount = ele.GetAttrib("amount", 0);
				if (amount <= 0)
					continue;
				
				// Each element with a name and positive amount adds its name then its amount, in
				// document order, so a pack named gems with amount 3 adds gems3; the apply loop
				// below uses the same filter, so the hash and the grants cover the same elements.
				toHash += name;
				toHash += amount.ToString();
			}

			string hash = toHash.SHA1HashToString();
			// Any mismatch rejects the whole grant before anything is applied.
			if (hash != sig)
				return false;

			// Apply the items.
			foreach (XmlNode node in root.ChildNodes)
			{
				if (node.NodeType != XmlNodeType.Element)
					continue;
				XmlElement ele = node as XmlElement;
				
				string name = ele.GetAttrib("name");
				if (name == null)
					continue;
				int amount = ele.GetAttrib("amount", 0);
				if (amount <= 0)
					continue;
				
				// A pack is applied once per unit of amount and listed on its own line each time;
				// names with no matching pack are skipped here but were still part of the
				// signature.
				for (int a=0; a<amount; a++)
				{
					FIAPPack pack = FIAPManager.GetPack(name);
					if (pack != null)
					{
						pack.Apply(true, false);
						if (!firstItem)
							grantedItemsMessage += "\n";
						grantedItemsMessage += pack.VisibleName;
						firstItem = false;
					}
				}
			}
			
			if (FApp.HUD != null)
			{
				FApp.HUD.OpenOkDialog(FLoc.GetString("ItemLink.Title", false),
				                      grantedItemsMessage, // message
				                      null, // parentPage
				                      FPageOkDialog.Styles.Normal, // style
				                      FUIPage.TransitionStyles.Top, // transitionStyle
				                      FPageOkDialog.AndroidBackButtonType.Button0); // androidButtonStyle
				return true;
			}
		}
		catch (Exception)
		{
		}
		return false;
	}

	// Cheap obfuscation, we need this salt even if the source for this is
	// available on Github.
	protected static byte[] cObfuscator = new byte[] { 0 };
	protected static string cSlightlyObfuscatedSalt = "ITEM_GRANT_SALT_PLACEHOLDER";

	protected static bool mNeedsLandscapeReverseHack = false;

	public static void ReportBug()
	{
		// Needs Instance from Init, since the coroutine runs on that component.
		Instance.StartCoroutine(Instance.DoReportBug());
	}

	public static string GetScreenshotName(bool alwaysTimestamp = false)
	{
		string path;
		// Timestamped names keep earlier screenshots; otherwise one temp.png is overwritten each
		// time.
		if (FConfig.TimestampScreenshots || alwaysTimestamp) {
			path = Application.persistentDataPath + "/Screenshot " + DateTime.Now.ToString("yyyy-dd-M.HH-mm-ss.fff") + ".png";
		} else {
			path = Application.persistentDataPath + "/temp.png";
		}
		return path;
	}
	
	public static void TakeScreenshot(string path)
	{
		Instance.StartCoroutine(Instance.TakeScreenshotInternal(path));
	}

	private void OnOrientationChanged()
	{
		GetSocialSDK.GetSocial.Instance.Close();
		FGetSocial.DefaultUiConfiguration.Load();
	}

	public IEnumerator TakeScreenshotInternal(string path)
	{
		// HUD pages switch into screenshot mode first and are switched back after the file is
		// written.
		if (FApp.HUD != null)
		{
			if (FApp.HUD.PageGame != null)
				FApp.HUD.PageGame.ScreenShotOn();
			if (FApp.HUD.PagePauseMini != null)
				FApp.HUD.PagePauseMini.ScreenShotOn();
			if (FApp.HUD.PageDebug != null)
				FApp.HUD.PageDebug.ScreenShotOn();
		}
		
		// Disable anti-alias since it screws up the screenshot text...
		int aa = QualitySettings.antiAliasing;
		if (aa != 0)
			QualitySettings.antiAliasing = 0;
		
		// ReadPixels copies the current screen, so it runs after the end of a frame; waiting two
		// frame ends lets a frame render with the screenshot-mode pages and antialiasing off.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		// Clears any existing file at the path before the new PNG is written.
		File.Delete(path);
		Texture2D tempTex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		tempTex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
		tempTex.Apply();
		
		// Encode the texture into a byte array so we can write it to the file
		byte[] pngBytes = tempTex.EncodeToPNG();
		// The texture is only needed for encoding, so it is destroyed before the write.
		Destroy(tempTex);
		
		File.WriteAllBytes(path, pngBytes);
		
		if (FApp.HUD != null)
		{
			if (FApp.HUD.PageGame != null)
				FApp.HUD.PageGame.ScreenShotOff();
			if (FApp.HUD.PagePauseMini != null)
				FApp.HUD.PagePauseMini.ScreenShotOff();
			if (FApp.HUD.PageDebug != null)
				FApp.HUD.PageDebug.ScreenShotOff();
		}
		// Restores the antialiasing level saved before the capture.
		if (QualitySettings.antiAliasing != aa)
			QualitySettings.antiAliasing = aa;
	}

	public IEnumerator DoReportBug()
	{
		string path = GetScreenshotName();

		// Waits until the screenshot file is written before building and sending the report.
		yield return StartCoroutine(TakeScreenshotInternal(path));

		string stage = "unknown";
		string subject;
		if (FApp.World != null)
		{
			if (FApp.World.CampaignLevel != null)
			{
				int wins = FApp.PlayerData.GetLevelWins(FApp.World.CampaignLevel.AlternateKey);
				// Stage label: wins at or above WinsToOwn read PVP, zero or fewer read 1,
				// otherwise the next stage, so 2 wins with WinsToOwn 3 gives 3.
				if (wins >= FApp.World.CampaignLevel.WinsToOwn)
				{
					stage = "PVP";
				}
				else if (wins <= 0)
				{
					stage = "1";
				}
				else
				{
					stage = (wins+1).ToString();
				}
			}
			subject = "Valleza Bug Report -- Map: " + FApp.World.Name + " Stage " + stage + ", Version: " + FVersionInfo.GetVersionString() + " / " + FVersionInfo.Branch + " / " + FConfig.VallezaServerName + " (" + DateTime.Now.ToString() + ")";
		}
		else
		{
			subject = "Valleza Bug Report -- Version: " + FVersionInfo.GetVersionString() + " / " + FVersionInfo.Branch + " / " + FConfig.VallezaServerName + " (" + DateTime.Now.ToString() + ")";
		}
		string body = "Comments: \n\n\n";
		body += ("-------------------------------------------------------\n");
		if (FApp.World != null)
		{
			body += "Level: " + FApp.World.LevelName + "(" + FApp.World.Name + ":Stage " + stage + ") Gametime: " + FLoc.Format("GameTimeRemaining", Mathf.FloorToInt(FApp.World.GameTime / 60.0f), Mathf.FloorToInt(FApp.World.GameTime % 60.0f)) + "\n";
		}
		body += ("Details: " + subject + "\n");
		body += ("-------------------------------------------------------\n\n");
		
		List<string> filenameList = new List<string>();
		// Attaches the log files, then an exported copy of player data written to its own file.
		FLog.AddFilenameList(filenameList);
		
		string playerDataExportFile = Application.persistentDataPath + "/PlayerData_export.xml";
		FApp.PlayerData.RealSave(playerDataExportFile, false);
		filenameList.Add(playerDataExportFile);
		
		FEmail.SendWithImageAndFiles("bugs@studio.example", null, subject, body, path, 0.9f, filenameList.ToArray(), null, null);
		
		// After the mail is handed off, a running game is paused behind the pause page.
		if (FApp.World != null && !FApp.World.Paused)
		{
			FApp.HUD.PushPage(FApp.HUD.PagePause);
			FApp.World.PauseGame();
		}
	}
	
	public void AppInitComplete()
	{
		// Set before replaying so each queued URL is handled rather than queued again; URLs run in
		// arrival order.
		mReadyForURLs = true;
		foreach (string url in mPendingURLs)
		{
			HandleCustomURL(url);
		}
		mPendingURLs.Clear();
	}
	
	/// <summary>
	/// Forwards Chartboost interstitial results to FChartboost's events.
	/// </summary>
	public void ChartboostDidShowInterstitial(string param)
	{
		FChartboost.didShowInterstitialEvent(param);
	}
	
	public void ChartboostDidFailToLoadInterstitial(string param)
	{
		FChartboost.didFailToLoadInterstitialEvent(param);
	}
	
	#endregion Native Callbacks
}
