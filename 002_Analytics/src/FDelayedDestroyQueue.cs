/*
 * Lets any thread queue GameObjects for destruction and objects for DelayedDispose, and runs both
 * on the main thread in Update. Awake records the main thread's ID, so IsMainThread works only
 * after the queue object exists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Threading;

public class FDelayedDestroyQueue : MonoBehaviour {
	protected static int mMainThreadID = 0;
	protected static bool mInitialized = false;
	
	protected static List<GameObject> mQueue = new List<GameObject>();
	protected static List<IDelayedDispose> mDisposeQueue = new List<IDelayedDispose>();
	
	public static void Init() {
		if(Application.isPlaying) {
			GameObject reapers = new GameObject("zDelayedDestroyQueue");
			DontDestroyOnLoad(reapers);
			reapers.AddComponent<FDelayedDestroyQueue>();
		}
	}
	
	public void Awake() {
		mMainThreadID = Thread.CurrentThread.ManagedThreadId;
		mInitialized = true;
	}
	
	/// <summary>
	/// Each queue is drained under its lock, so requests added from other threads during a drain
	/// wait until it finishes.
	/// </summary>
	public void Update() {
		lock(mQueue) {
			for(int i = 0; i < mQueue.Count; ++i) {
				Destroy(mQueue[i]);
			}
			mQueue.Clear();
		}
		lock(mDisposeQueue) {
			for(int i = 0; i < mDisposeQueue.Count; ++i) {
				mDisposeQueue[i].DelayedDispose();
			}
			mDisposeQueue.Clear();
		}
	}
	
	public static bool IsMainThread() {
		if(!mInitialized) {
			// Throws until Awake has run, because the main thread ID is unknown before then.
			throw new System.InvalidOperationException("FDelayedDestroyQueue not yet initialized");
		}
		
		if(Thread.CurrentThread.ManagedThreadId == mMainThreadID) {
			return true;
		}
		
		return false;
	}
	
	public static void RequestDestroy(GameObject obj, bool alwaysDelay=false)
	{
		lock(mQueue) {
			mQueue.Add(obj);
		}
	}
	
	public static void RequestDelayedDispose(IDelayedDispose obj, bool alwaysDelay=false)
	{
		lock(mDisposeQueue) {
			mDisposeQueue.Add(obj);
		}
	}	
}
