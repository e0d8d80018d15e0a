/*
 * Downloads the asset bundles listed in an XML manifest and resolves asset paths to them. Init
 * creates a hidden GameObject so the static coroutines have a host, picks the root URL, then
 * reruns Load until the state reaches DownloadComplete, pausing after a failure until
 * RetryDownload is called. Load first totals the sizes of uncached bundles, then fetches each
 * bundle in order, filling mBundles and mAssetPathToBundleMap. Get and GetAssetFromBundleOnly read
 * that map afterwards, and the byte counters feed the progress properties during downloading.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using System.IO;

public class FAssetBundleManager : MonoBehaviour {
	public enum States {
		NeedToDownload,
		Downloading,
		ErrorDownloading,
		DownloadComplete,
	}
	
	/// <summary>
	/// Both maps are static and survive retries, and Load skips bundles already in mBundles, so a
	/// retry fetches only what is still missing.
	/// </summary>
	public static Dictionary<string, AssetBundle> mBundles = new Dictionary<string, AssetBundle>();
	public static Dictionary<string, AssetBundle> mAssetPathToBundleMap = new Dictionary<string, AssetBundle>();
		
	protected static States mState = States.NeedToDownload;
	protected static FAssetBundleManager mInstance = null;
	protected static string mFilename = null;
	protected static bool mRetryDownload = false;
	protected static WWW mCurrentDownload = null;
	protected static long mBytesToDownload = 0L;
	protected static long mBytesDownloaded = 0L;
	protected static long mCurrentDownloadSize = 0L;
	protected static string mRootURL = null;
	
	public static States State {
		get { return mState; }	
	}
	
	public static bool IsDownloading {
		get { return mState == States.Downloading; }
	}
	
	/// <summary>
	/// Completed bytes over total bytes; with nothing to download it reports 1.0 instead of
	/// dividing by zero.
	/// </summary>
	public static float DownloadPercent {
		get {
			if(BytesToDownload == 0L) {
				return 1.0f;
			}
			
			return (float) BytesDownloaded / (float) BytesToDownload;
		}
	}
	
	public static long BytesToDownload {
		get { return mBytesToDownload; }
	}
	
	public static long BytesDownloaded {
		get {
			long retVal = mBytesDownloaded;
			
			if(mCurrentDownload != null) {
				// Adds the in-flight share of the current bundle: 1000 finished bytes plus a
				// 400-byte bundle at progress 0.5 gives 1200.
				long currentBytes = (long) ((float) mCurrentDownloadSize * mCurrentDownload.progress);
				retVal += currentBytes;
			}
			
			return retVal;
		}
	}
	
	public static long CurrentDownloadSize {
		get { return mCurrentDownloadSize; }
	}
	
	public static IEnumerator Init(string filename) {
		GameObject go = new GameObject("zzzAssetBundleManager");
		mInstance = go.AddComponent<FAssetBundleManager>();
		
		mFilename = filename;
		
		TextAsset rootURLData = (TextAsset) Resources.Load("Data/AssetBundleRootURL", typeof(TextAsset));
		if(rootURLData != null) {
			mRootURL = rootURLData.text.Trim();
		} else {
			mRootURL = "http://localhost:7888/";
		}
		
		// A configured root URL overrides both the resource text and the built-in fallback.
		if(!string.IsNullOrEmpty(FConfigCore.AssetBundleRootURL)) {
			mRootURL = FConfigCore.AssetBundleRootURL;
		}

		while(mState != States.DownloadComplete) {
			yield return mInstance.StartCoroutine(Load());
			
			// After an error Load returns early; this waits until RetryDownload sets the flag, and
			// then the outer loop runs Load again.
			while(mState != States.DownloadComplete && !mRetryDownload) {
				yield return null;
			}
			mRetryDownload = false;
		}
	}
	
	public static IEnumerator Load() {
		XmlElement root = FUtil.LoadXmlAsset(mFilename);
		
		if(root == null) {
			mState = States.DownloadComplete;
			yield break;
		}
		
		// The first pass only totals the declared Size of bundles not yet cached, so
		// DownloadPercent counts real downloads; if everything is cached the state is left as it
		// was.
		mBytesToDownload = 0L;
		mBytesDownloaded = 0L;
		
		foreach(XmlElement child in root.Elements()) {
			string bundleName = child.GetAttrib("Name");
			
			if(string.IsNullOrEmpty(bundleName)) {
				continue;
			}
			
			if(mBundles.Get(bundleName) != null) {
				continue;
			}
			
			string bundleHashStr = child.GetAttrib("Hash");
			
			if(string.IsNullOrEmpty(bundleHashStr)) {
				continue;
			}
			
			Hash128 bundleHash = Hash128.Parse(bundleHashStr);
			
			if(!bundleHash.isValid) {
				continue;
			}
			
			// The URL is root + platform + '/' + hash + '/' + bundle name, so each hash gets its
			// own path and cache entry.
			string url = mRootURL + GetPlatformString() + "/" + bundleHash + "/" + bundleName;
			
			bool isCached = Caching.IsVersionCached(url, bundleHash);
			
			if(!isCached) {
				long fileSize = child.GetAttrib("Size", 0L);
				mBytesToDownload += fileSize;
				mState = States.Downloading;
			}
		}
		
		foreach(XmlElement child in root.Elements()) {
			string bundleName = child.GetAttrib("Name");
			
			if(string.IsNullOrEmpty(bundleName)) {
				continue;
			}
			
			if(mBundles.Get(bundleName) != null) {
				continue;
			}
			
			string bundleHashStr = child.GetAttrib("Hash");
			
			if(string.IsNullOrEmpty(bundleHashStr)) {
				continue;
			}
			
			Hash128 bundleHash = Hash128.Parse(bundleHashStr);
			
			if(!bundleHash.isValid) {
				continue;
			}
			
			string url = mRootURL + GetPlatformString() + "/" + bundleHash + "/" + bundleName;
			
			bool isCached = Caching.IsVersionCached(url, bundleHash);
			
			// Cached bundles get a zero size here, so they add nothing to mBytesDownloaded, which
			// matches the first pass leaving them out of the total.
			using(WWW www = WWW.LoadFromCacheOrDownload(url, bundleHash)) {
				mCurrentDownloadSize = 0L;
				if(!isCached) {
					mCurrentDownload = www;
					mCurrentDownloadSize = child.GetAttrib("Size", 0L);
				}
				
				while(!www.isDone && string.IsNullOrEmpty(www.error)) {
					yield return null;
				}

				// On error the progress fields are cleared and the state becomes ErrorDownloading;
				// bundles loaded before the error stay in mBundles.
				if(!string.IsNullOrEmpty(www.error)) {
					mCurrentDownload = null;
					mCurrentDownloadSize = 0L;
					mState = States.ErrorDownloading;
					yield break;
				}
				AssetBundle bundle = www.assetBundle;
				if(bundle == null) {
					continue;
				}
				mBundles[bundleName] = bundle;
				string[] assetNames = bundle.GetAllAssetNames();
				// Each asset path is keyed without the assets/ prefix and the extension, e.g.
				// assets/ui/icon.png becomes ui/icon.
				foreach(string assetName in assetNames) {
					// remove the assets/ prefix from asset paths
					string strippedName = assetName.RemovePrefix("assets/");
					// remove the file extension
					strippedName = Path.ChangeExtension(strippedName, null);
					mAssetPathToBundleMap[strippedName] = bundle;
				}
				mBytesDownloaded += mCurrentDownloadSize;
			}
			mCurrentDownload = null;
			mCurrentDownloadSize = 0L;
		}
		mState = States.DownloadComplete;
	}
	
	public static void RetryDownload() {
		mRetryDownload = true;
	}
	
	public static AssetBundle GetBundle(string bundleName) {
		return mBundles.Get(bundleName);
	}
	
	public static string GetPlatformString() {
		switch(Application.platform)	{
		case RuntimePlatform.Android:
			return "Android";
		case RuntimePlatform.IPhonePlayer:
			return "iOS";
		}
		return null;
	}
	
	/// <summary>
	/// Resources take priority; the bundle map is consulted only when Resources.Load finds nothing.
	/// </summary>
	public static T Get<T>(string assetPath) where T : UnityEngine.Object {
		T asset = Resources.Load(assetPath) as T;
		if(asset != null) {
			return asset;
		}
		
		return GetAssetFromBundleOnly<T>(assetPath);
	}
	
	public static T GetAssetFromBundleOnly<T>(string assetPath) where T : UnityEngine.Object {
		// The path is lowercased before the map lookup, and the asset is then loaded by its file
		// name alone, so ui/Icon loads icon from the bundle mapped to ui/icon.
		string lowerPath = assetPath.ToLowerInvariant();
		
		AssetBundle parent = mAssetPathToBundleMap.Get(lowerPath);
		
		if(parent == null) {
			return null;
		}
		
		string assetName = Path.GetFileNameWithoutExtension(lowerPath);
		UnityEngine.Object obj = parent.LoadAsset(assetName);
		
		if(obj == null) {
			return null;
		}
		
		return obj as T;
	}
}
