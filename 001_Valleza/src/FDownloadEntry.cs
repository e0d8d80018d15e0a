using UnityEngine;

/// <summary>
/// One download that FDownloadManager started, from its URL or from the cache's file. A coroutine yields it to
/// wait for the data; once it is in, a download that is to be cached is saved under its original URL.
/// </summary>
public class FDownloadEntry : CustomYieldInstruction
{
	protected WWW mWWW;
	protected string mOriginalURL;
	protected bool mSaveToCache;
	protected float mCacheTTL;
	protected bool mDone;

	public static FDownloadEntry Create (string url, string originalURL, bool saveToCache, float cacheTTL, bool fromCache)
	{
		FDownloadEntry entry = new FDownloadEntry ();
		entry.mWWW = new WWW (url);
		entry.mOriginalURL = originalURL;
		entry.mSaveToCache = saveToCache;
		entry.mCacheTTL = cacheTTL;
		return entry;
	}

	public bool IsDone
	{
		get
		{
			if (!mDone && mWWW.isDone)
			{
				mDone = true;
				if (mSaveToCache && string.IsNullOrEmpty (mWWW.error))
				{
					FDownloadManager.SaveToCache (mOriginalURL, mWWW.bytes, mCacheTTL);
				}
			}
			return mDone;
		}
	}

	public override bool keepWaiting
	{
		get { return !IsDone; }
	}
}
