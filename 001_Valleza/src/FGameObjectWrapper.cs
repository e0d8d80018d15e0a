using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Owns one scene object and always tears it down through the delayed destroy queue, whether by
/// Dispose, lifespan or finalizer.
/// </summary>
public class FGameObjectWrapper : IDelayedDispose
{
	protected GameObject mGameObject = null;
	protected GameObject mBasePrefab = null;
	
	// mAnimDef is an asset filter derived by the data file import process.
	// should only be set from the factory, or during unit spawning
	protected FAnimDef mAnimDef = null;
	
	// for reference/data/state control, we can store the unit thatos
	// associated with this game object so long as we have the collision group already.
	protected FUnit mUnit = null;
	
	// From attachments and how they are removed. If true, then 
	// we're listed in the world's attachments. if false, we were created
	// outside of the world (or lazy and never set the bit!)
	// default is false for backwards compatibility
	protected bool mAttachedToWorld = false;
	
	// Indicates if this game object should be destroyed if
	// an animator calls to play a different anim type.  For
	// instance, CombatFX need to be stopped during Pain.
	protected bool mRemoveOnAnimChange = true;
	
	// MARK: - Properties
	
	public FAnimDef AnimDef {
		get { return mAnimDef;}
		set { mAnimDef = value;}
	}
		
	public GameObject GO
	{
		get { return mGameObject;}
	}
	
	public GameObject BasePrefab
	{
		get { return mBasePrefab;}
	}
	
	public FUnit Unit
	{
		get { return mUnit; }
		set { mUnit = value; }
	}
	
	public bool AttachedToWorld
	{
		get { return mAttachedToWorld; }
		set { mAttachedToWorld = value; }
	}
	
	public bool RemoveOnAnimChange
	{
		get { return mRemoveOnAnimChange; }
		set { mRemoveOnAnimChange = value; }
	}
	
	// MARK: - Initializer
	public FGameObjectWrapper()
	{
		
	}
	
	public FGameObjectWrapper(string prefabName) : this()
	{
		mBasePrefab = FUtil.LoadPrefab(prefabName);
		// The loaded prefab is cloned, so GO is a scene instance while BasePrefab keeps the asset.
		SetGameObject(mBasePrefab, true);
	}
	
	public FGameObjectWrapper(GameObject gameObj, 
							  bool clone = false, 
							  GameObject basePrefab = null) : this()
	{
		SetGameObject(gameObj, clone);
		// BasePrefab is only recorded here, never loaded or cloned, and stays null unless passed.
		mBasePrefab = basePrefab;
	}
	
	~FGameObjectWrapper()
	{
		InternalDispose();
	}
	
	public void SetGameObject(GameObject gameObj, bool clone = false)
	{
		if (clone == true)
		{
			mGameObject = GameObject.Instantiate(gameObj) as GameObject;
		}
		else
		{
			mGameObject = gameObj;
		}
	}
	
	public void Dispose()
	{
		InternalDispose();
		// The finalizer only repeats the queue request, so it is suppressed once disposal has been
		// requested.
		GC.SuppressFinalize(this);
	}
	
	protected void InternalDispose()
	{
		FDelayedDestroyQueue.RequestDelayedDispose(this, false);
	}
	
	public virtual void DelayedDispose()
	{
		// Only one owner is detached: the world when attached to it and present, otherwise the
		// unit.
		if( AttachedToWorld && FApp.World != null )
		{
			FApp.World.RemoveAttachment(this, false);
		}
		else
		if( Unit != null )
		{
			// Remove ourselves from any unit we're attached to
			Unit.RemoveAttachment(this, false);
		}
	
		// Unity defers the actual destroy until the end of the frame; afterwards only
		// GetStringDetails and FadeParticleSystems check for a null object.
		GameObject.Destroy(mGameObject);	
	
		mGameObject = null;
	}
	
	public float GetAnimLength(string name, bool recursive)
	{
		return mGameObject.GetAnimLength(name, 1f);
	}
	
	public void SetAnimSpeed(float speed, bool recursive)
	{
		mGameObject.SetAnimSpeed(speed, false);
	}
	
	// Does this animation object have a calculated entry for this anim type
	// based on the animation state / # of projectiles?
	public bool HasAnim(string anim)
	{
		int animType = FAnimDefManager.GetAnimTypeID(anim);
		
		return HasAnimType(animType);
	}
	
	public bool HasAnimType(int animType)
	{
		// True only when an anim def exists, it has an entry for the type, and the object has a
		// legacy Animation component.
		if(mAnimDef == null)
		{
			return false;
		}
		
		FAnimEntry entry = AnimDef.SelectForType(animType);
		if(entry == null)
		{
			return false;
		}
				
		// also the game object must have an animation component. otherwise nothing will occur!
		Animation anim = mGameObject.GetComponent<Animation>();
    	if(anim == null)
		{
			return false;
		}
			
		return true;
	}
	
	public FAnimState PlayAnimType(int animType, int optionalAnimEntryIndex, float animSpeed, int actionID, bool recursive, IAnimTagResponder responder)
	{		
		if(mAnimDef == null)
		{
			return null;
		}
		
		// let's track animations with the gameObjectWrapper so units
		// can access that state
		FAnimRunner runner = mGameObject.GetComponent<FAnimRunner>();	
		// The runner is created once and takes the anim def only then; a later AnimDef change does
		// not reach an existing runner.
		if( runner == null )
		{
			runner = mGameObject.AddComponent<FAnimRunner>();
			runner.AnimDef = mAnimDef;
		}
		
		// The responder is replaced on every call, including with null.
		runner.TagResponder = responder;
		return runner.PlayAnim(animType, optionalAnimEntryIndex, animSpeed, actionID, recursive);
	}
		
	public void SetAnimatorBool(string paramName, bool paramValue, bool recursive = true)
	{
		// Includes the root and, by default, only active children, whatever recursive says.
		foreach(Animator a in mGameObject.GetComponentsInChildren<Animator>())
		{
			a.SetBool(paramName, paramValue);
		}
	}
	
	public void SetAnimatorFloat(string paramName, float paramValue, bool recursive = true)
	{
	 	foreach(Animator a in mGameObject.GetComponentsInChildren<Animator>())
		{
			a.SetFloat(paramName, paramValue);
		}
	}
	
	public void SetAnimatorInt(string paramName, int paramValue, bool recursive = true)
	{
	 	foreach(Animator a in mGameObject.GetComponentsInChildren<Animator>())
		{
			a.SetInteger(paramName, paramValue);
		}
	}
	
	public void SetPosition(Vector3 p)
	{
		mGameObject.transform.position = p;
	}
	
	public void SetRotation(Quaternion q)
	{
		mGameObject.transform.rotation = q;
	}
	
	public bool SetChildRotation(Quaternion q, string childPath)
	{
		// The path is slash-separated and relative to this transform; the rotation is applied in
		// world space.
		Transform t = mGameObject.transform.Find(childPath);
		if( t == null )
		{
			return false;
		}
		
		t.rotation = q;
		return true;
	}
	
	public string GetStringDetails()
	{
		if( mGameObject == null )
		{
			return "";
		}
		
		return mGameObject.name;
	}
	
	public int GetCurrentAnimTypeID()
	{
		FAnimRunner runner = mGameObject.GetComponent<FAnimRunner>();	
		if( runner == null )
		{	
			// -1 means no FAnimRunner is present on the object.
			return -1;
		}
		
		return runner.GetCurrentAnimTypeID();
	}
	
	public int GetCurrentAnimActionID()
	{
		FAnimRunner runner = mGameObject.GetComponent<FAnimRunner>();
		if(runner == null)
		{
			return -1;
		}
		
		return runner.GetCurrentAnimActionID();
	}
	
	public void SetCurrentAnimActionID(int actionID)
	{
		FAnimRunner runner = mGameObject.GetComponent<FAnimRunner>();
		if(runner != null)
		{
			runner.SetCurrentAnimActionID(actionID);
		}
	}
	
	public float GetCurrentAnimationDuration()
	{
		FAnimRunner runner = mGameObject.GetComponent<FAnimRunner>();
		if(runner == null)
		{
			return 0.0f;
		}

		return runner.GetCurrentAnimDuration();
	}
	
	// for convenience, so attachments can remove themselves after
	// a certain amount of time has passed.	
	public void BeginLifespan(float timeInSeconds)
	{
		// A negative time means no lifespan; zero still schedules disposal after the wait.
		if(timeInSeconds < 0.0f)
		{
			return;
		}
		
		FGameUtil.StartCoroutine(DoLifespan(timeInSeconds));
	}
	
	protected IEnumerator DoLifespan(float timeInSeconds)
	{
		yield return new WaitForSeconds(timeInSeconds);
		Dispose();
	}
	
	// idempotent implementation
	public void FadeParticleSystems(float duration)
	{
		if( mGameObject == null )
		{
			return;
		}
		
		mGameObject.FadeParticleSystems(duration);
	}
}
