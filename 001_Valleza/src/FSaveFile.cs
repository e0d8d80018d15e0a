using System;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// A file the game saves, by default under the engine's persistent data path. A hashed file keeps
/// the SHA-1 of its data beside it and checks it on load: a file changed since it was saved raises
/// BadHashEvent. A backed-up file keeps its previous version, read when the file is missing; an
/// atomic save writes a temporary file and moves it over the old one.
/// </summary>
public class FSaveFile
{
	public static event Action BadHashEvent = null;

	protected string mFilename;
	protected bool mPersistent;
	protected bool mHashed;
	protected bool mBackup;
	protected bool mAtomic;

	public FSaveFile (string filename, bool persistent, bool hashed, bool backup, bool atomic)
	{
		mFilename = filename;
		mPersistent = persistent;
		mHashed = hashed;
		mBackup = backup;
		mAtomic = atomic;
	}

	/// <summary>
	/// Read from the persistent data path when it is used, so a file follows a change of that
	/// path.
	/// </summary>
	public string Path {
		get { return mPersistent ? System.IO.Path.Combine (Application.persistentDataPath, mFilename) : mFilename; }
	}

	public byte[] Data { get; protected set; }

	/// <summary>
	/// The data read by Load as text, null when there was none.
	/// </summary>
	public string DataAsUTF8String {
		get { return Data == null ? null : Encoding.UTF8.GetString (Data); }
	}

	/// <summary>
	/// Reads the file, or its backup when it is missing; false when neither is there. The data is
	/// kept even when its hash is bad.
	/// </summary>
	public bool Load ()
	{
		Data = null;
		string path = Path;
		if (!File.Exists (path) && mBackup && File.Exists (path + ".bak")) {
			path = path + ".bak";
		}
		if (!File.Exists (path)) {
			return false;
		}
		Data = File.ReadAllBytes (path);
		if (mHashed) {
			string hashPath = path + ".sha1";
			string hash = File.Exists (hashPath) ? File.ReadAllText (hashPath) : null;
			if (hash != FUtil.SHA1HashToString (Data) && BadHashEvent != null) {
				BadHashEvent ();
			}
		}
		return true;
	}

	public void Save (XmlElement root)
	{
		Save (Encoding.UTF8.GetBytes (root.OwnerDocument.OuterXml));
	}

	public void Save (byte[] data)
	{
		string path = Path;
		Directory.CreateDirectory (System.IO.Path.GetDirectoryName (System.IO.Path.GetFullPath (path)));
		if (mBackup && File.Exists (path)) {
			File.Copy (path, path + ".bak", true);
			if (mHashed && File.Exists (path + ".sha1")) {
				File.Copy (path + ".sha1", path + ".bak.sha1", true);
			}
		}
		if (mAtomic) {
			File.WriteAllBytes (path + ".tmp", data);
			FUtil.MoveFileWithOverwrite (path + ".tmp", path);
		} else {
			File.WriteAllBytes (path, data);
		}
		if (mHashed) {
			File.WriteAllText (path + ".sha1", FUtil.SHA1HashToString (data));
		}
		Data = data;
	}

	public void Delete ()
	{
		string path = Path;
		foreach (string file in new string[] { path, path + ".sha1", path + ".bak", path + ".bak.sha1" }) {
			if (File.Exists (file)) {
				File.Delete (file);
			}
		}
	}
}
