using UnityEngine;
using System.Xml;

/// <summary>
/// This class is for having attacks spawn prefabs or gotrees, with optional lifespans.
/// </summary>
public class FAnimTagSpawn : FAnimTag {
	/// <summary>
	/// what to spawn and how
	/// </summary>
	protected GameObject mPrefab = null;
	protected string mGOTree = null;
	protected string mSpawnAt = null;
	protected bool mUnique = false;
	protected float mLifespan = -1.0f;
	protected float mZOffset = 1.0f;
	protected bool mRemoveOnAnimChange = true;

	/// <summary>
	///  ctor
	/// </summary>
	public FAnimTagSpawn() : base(AnimTagTypes.Spawn) {
	}
	
	public GameObject Prefab {
		get { return mPrefab; }
	}

	public string GOTree {
		get { return mGOTree; }
	}
	
	public float Lifespan {
		get { return mLifespan; }
	}
	
	public string SpawnAt {
		get { return mSpawnAt; }
	}
	
	public float ZOffset {
		get { return mZOffset; }
	}
	
	public bool Unique {
		get { return mUnique; }
	}
	
	public bool RemoveOnAnimChange {
		get { return mRemoveOnAnimChange; }
	}

	/// <summary>
	/// Load from file
	/// </summary>
	/// <param name="root">xml root node to load from</param>
	/// <returns>true if successful</returns>
	public override bool LoadXml(XmlElement root) {
		// The base result is ignored here, so a spawn tag with no Time attribute still loads,
		// keeping Time at its default of 0.
		base.LoadXml(root);
		
		string prefabStr = root.GetAttrib("Prefab");
		if(prefabStr != null) {
			mPrefab = FUtil.LoadPrefab(prefabStr);
		}

		mGOTree = root.GetAttrib("GOTree");
		// At least one of Prefab or GOTree must resolve; a Prefab path that fails to load counts
		// as absent.
		if(mPrefab == null && mGOTree == null) {
			return false;
		}
		
		// Each optional attribute falls back to the field's current default, for example a
		// Lifespan of -1 and a ZOffset of 1.
		mLifespan = root.GetAttrib("Lifespan", mLifespan);
		mSpawnAt = root.GetAttrib("SpawnAt", (string) null);
		mZOffset = root.GetAttrib("ZOffset", mZOffset);
		mUnique = root.GetAttrib("Unique", mUnique);
		mRemoveOnAnimChange = root.GetAttrib("RemoveOnAnimChange", mRemoveOnAnimChange);
		
		return true;
	}
}
