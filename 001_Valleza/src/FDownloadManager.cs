/*
 * Keeps a disk cache of downloaded files keyed by their source URL, with an XML index stored
 * beside the cache folder. FDownloadManager holds the entries in a static dictionary that Init
 * fills from the index. Each FDownloadCacheEntry reads and writes its own XML attributes and finds
 * its file through the manager's CacheDirectory. DownloadURL returns a local file URL when a valid
 * cached copy exists and a remote download otherwise, and SaveToCache writes the bytes and then
 * rewrites the whole index. Init must run first, because both the index path and every entry's
 * file path depend on values it sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using UnityEngine;

/// <summary>
/// One cached file: the URL it came from, its file name inside the cache directory, and timestamps
/// plus a lifetime in seconds that decide expiry.
/// </summary>
public class FDownloadCacheEntry
{
	public string OriginalURL;
	
	public string Filename;
	
	public DateTime LastAccess;
	
	public DateTime Created;
	
	/// <summary>
	/// Lifetime in seconds, measured from Created; any negative value means the entry never
	/// expires.
	/// </summary>
	public float TTL = -1;
		
	public FDownloadCacheEntry()
	{
	}
	
	public string FullFilename
	{
		get
		{
			// Plain string concatenation, so it relies on CacheDirectory already ending in a
			// slash, as Init sets it.
			return FDownloadManager.CacheDirectory + Filename;
		}
	}
	
	/// <summary>
	/// Creates a cache entry from xml.
	/// </summary>
	/// <returns>
	/// The cache entry or null if something went horribly wrong.
	/// </returns>
	public static FDownloadCacheEntry CreateFromXml(XmlElement root)
	{
		FDownloadCacheEntry entry = new FDownloadCacheEntry();
		bool loaded = entry.LoadFromXml(root);
		if (!loaded)
		{
			return null;
		}
		
		return entry;
	}
	
	/// <summary>
	/// Loads the values from xml, 
	/// </summary>
	/// <returns>
	/// True if loaded ok, false otherwise.
	/// </returns>
	public bool LoadFromXml(XmlElement root)
	{
		// A failed check rejects the whole element and the caller drops it, so the element is left
		// out of the next index write.
		Filename = root.GetAttribute("Filename");
		if (string.IsNullOrEmpty(Filename)) 
		{
			return false;
		}
		OriginalURL = root.GetAttribute("OriginalURL");
		if (!File.Exists(FullFilename)) 
		{
			Debug.LogError("File '" + Filename + "' in download cache db for '" + OriginalURL + "' but was not found, purging from db");
			return false;
		}
		if (string.IsNullOrEmpty(OriginalURL))
		{
			return false;
		}
		
		long time;
		if (!long.TryParse(root.GetAttribute("LastAccess"), out time))
		{
			return false;
		}
		// Times are stored as Windows file-time ticks (100 ns intervals since 1601 UTC), the
		// format WriteToXml produces with ToFileTimeUtc.
		LastAccess = DateTime.FromFileTimeUtc(time);
		
		if (!long.TryParse(root.GetAttribute("Created"), out time))
		{
			return false;
		}
		Created = DateTime.FromFileTimeUtc(time);
		
		float ttl;
		// A missing or unparsable TTL falls back to -1, so the entry is kept with no expiry
		// instead of being rejected.
		TTL = float.TryParse(root.GetAttribute("TTL"), out ttl) ? ttl : -1;
		
		return true;
	}
	
	/// <summary>
	/// Writes the entry of into an xml node
	/// </summary>
	public void WriteToXml(XmlElement node)
	{
		node.SetAttribute("OriginalURL", OriginalURL);
		node.SetAttribute("Filename", Filename);
		node.SetAttribute("LastAccess", LastAccess.ToFileTimeUtc().ToString());
		node.SetAttribute("Created", Created.ToFileTimeUtc().ToString());
		// The "R" round-trip format lets float.TryParse in LoadFromXml read back exactly the same
		// value.
		node.SetAttribute("TTL", TTL.ToString("R"));
	}
	
	public bool IsExpired
	{
		get
		{
			if (TTL < 0.0f)
			{
				return false;
			}
			// Example: with TTL 3600 and Created two hours ago, age is 7200 seconds, which is more
			// than 3600, so the entry is expired; at exactly 3600 seconds it is not yet expired.
			double age = (DateTime.UtcNow - Created).TotalSeconds;
			if (age > TTL)
			{
				return true;
			}
			return false;
		}
	}
	
	public bool IsValid
	{
		get
		{
			if (IsExpired)
			{
				return false;
			}
			
			// The file is checked on every call, so a copy deleted from disk makes the entry
			// invalid even though it stays in the dictionary.
			if (!File.Exists(FullFilename))
			{
				return false;
			}
			
			return true;
		}
	}
}

public class FDownloadManager
{
	protected static string mFilename;

	protected static string mCacheDirectory;

	/// <summary>
	/// Keyed by original URL, so each URL maps to at most one entry and one file.
	/// </summary>
	protected static Dictionary<string, FDownloadCacheEntry> mCacheEntries = 
			new Dictionary<string, FDownloadCacheEntry>();
	
	public static string CacheDirectory
	{
		get
		{
			return mCacheDirectory;
		}
	}
	
	public static void Init()
	{	
		// Must be set before ReadCacheDB, since each loaded entry checks for its file through
		// CacheDirectory.
		mCacheDirectory = Application.persistentDataPath + "/DownloadCache/";
		
		try 
		{
			// A failure here is only logged; Init still goes on to read and write the index.
			Directory.CreateDirectory(mCacheDirectory);
		}
		catch (Exception e)
		{
			Debug.LogError("could not create cache directory: " + e);
		}
		mFilename = Application.persistentDataPath + "/DownloadCache.xml";
		
		ReadCacheDB();
		// write the cache db out to get rid of expired cache entires
		WriteCacheDB();
	}
	
	public static void ReadCacheDB()
	{
		// Clearing first makes a re-read replace the dictionary instead of merging into it.
		mCacheEntries.Clear();
		if (File.Exists(mFilename))
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, the parser does not fetch external entities or DTDs that the file
			// refers to.
			doc.XmlResolver = null;
			try
			{
				doc.Load(mFilename);
					
				XmlElement root;
				root = doc.DocumentElement;
				if (root != null)
				{
					LoadCacheDBXml(root);
				}
			}
			catch(FileNotFoundException e)
			{
				Debug.LogError("Failed to find DownloadCache file (missing file is ok.) " + e);
			}
			catch (Exception e)
			{
				Debug.LogError("Failed to load/parse download cache db: " + e);
			}
		}
		else
			Debug.LogError("DownloadCache file does not exist so skipping this func.");
	}
	
	public static bool LoadCacheDBXml(XmlElement root)
	{
		foreach (XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element)
			{
				continue;
			}
			FDownloadCacheEntry entry = FDownloadCacheEntry.CreateFromXml(node as XmlElement);
			if (entry != null)
			{
				bool useEntry = true;
				if (entry.IsExpired)
				{
					try
					{
						File.Delete(entry.FullFilename);
						// The entry is dropped only if the delete succeeds; if deleting fails, the
						// expired entry is still added, and IsValid rejects it at lookup time.
						useEntry = false;
					}
					catch (Exception e)
					{
						Debug.Log("could not delete " + entry.FullFilename + " from cache: " + e);
					}
				}
				if (useEntry)
				{
					// Dictionary.Add throws on a second entry with the same URL; ReadCacheDB's
					// catch logs it and keeps the entries added before it.
					mCacheEntries.Add(entry.OriginalURL, entry);
				}
			}
		}
		return true;
	}
	
	public static void WriteCacheDB()
	{
		XmlDocument doc = new XmlDocument();
		
		XmlDeclaration xmlDeclaration = doc.CreateXmlDeclaration("1.0", null, null);
		doc.AppendChild(xmlDeclaration);
		
		XmlElement root = doc.CreateElement("DownloadCache");
		doc.AppendChild(root);
		
		// Writes every entry currently in the dictionary, so entries rejected or removed since the
		// last read are left out.
		foreach (KeyValuePair<string, FDownloadCacheEntry> kvp in mCacheEntries)
		{
			XmlElement element = doc.CreateElement("Entry");
			kvp.Value.WriteToXml(element);
			root.AppendChild(element);
		}
		
		// write to file
		doc.Save(mFilename);
	}
	
	public static FDownloadCacheEntry GetCacheEntry(string url)
	{
		FDownloadCacheEntry entry;
		if (mCacheEntries.TryGetValue(url, out entry))
		{
			return entry;
		}
		return null;
	}
	
	public static void RemoveCacheEntry(string url)
	{
		FDownloadCacheEntry entry;
		if (mCacheEntries.TryGetValue(url, out entry))
		{
			// The index file is not rewritten here. It keeps the entry until the next
			// WriteCacheDB, and a later read drops it because its file is gone.
			mCacheEntries.Remove(url);
			if (File.Exists(entry.FullFilename))
			{
				File.Delete(entry.FullFilename);
			}
		}
	}
	
	public static bool IsInCache(string url)
	{
		return mCacheEntries.ContainsKey(url);
	}

	public static FDownloadEntry DownloadURL(string url, bool saveToCache, bool loadFromCache, float cacheTTL)
	{
		if (loadFromCache)
		{
			// see if the url is already in the cache
			FDownloadCacheEntry entry = GetCacheEntry(url);
			if (entry != null && entry.IsValid)
			{
				// yep grab the thing and return
				return FDownloadEntry.Create("file://" + entry.FullFilename, url, false, 0, true);
			}
		}
		
		// download the url
		return FDownloadEntry.Create(url, url, saveToCache, cacheTTL, false);
	}
	
	public static void SaveToCache(string originalURL, byte[] bytes, float cacheTTL)
	{
		FDownloadCacheEntry entry = GetCacheEntry(originalURL);
		
		string filename;
		if (entry != null)
		{
			// Reusing the existing file name makes a re-download overwrite the old copy in place.
			filename = entry.Filename;
		}
		else
		{
			// A fresh GUID gives each new URL its own file name without deriving it from the URL
			// text.
			filename = Guid.NewGuid().ToString();
		}
		
		string outputFilename = CacheDirectory + filename;
		try
		{
			using (FileStream stream = new FileStream(outputFilename, FileMode.Create, FileAccess.Write))
			{
				stream.Write(bytes, 0, bytes.Length);
			}
		}
		catch (Exception e) 
		{
			Debug.LogError("could not save cache file for: " + originalURL + " (" + e + ")");
			return;
		}
		
		// The entry is registered only after the bytes are written, so a failed write leaves the
		// dictionary unchanged.
		if (entry == null)
		{
			entry = new FDownloadCacheEntry();
			entry.Filename = filename;
			entry.OriginalURL = originalURL;
			mCacheEntries.Add(originalURL, entry);
		}
		entry.Created = DateTime.UtcNow;
		entry.TTL = cacheTTL;
		entry.LastAccess = DateTime.Now;
		
		// Every save rewrites the whole index file.
		WriteCacheDB();
	}
}
