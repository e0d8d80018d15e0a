/*
 * Destroys a set of registered Unity objects when this component is destroyed, tying their
 * lifetime to its GameObject; the set ignores duplicate registrations.
 */
using UnityEngine;
using System.Collections.Generic;

public class FCleanupHelper : MonoBehaviour {
	
	protected HashSet<UnityEngine.Object> mCleanupObjects = new HashSet<UnityEngine.Object>();
	
	public void AddCleanupObject(UnityEngine.Object obj) {
		mCleanupObjects.Add(obj);
	}
	
	public void RemoveCleanupObject(UnityEngine.Object obj) {
		mCleanupObjects.Remove(obj);
	}
	
	public void OnDestroy() {
		foreach(UnityEngine.Object o in mCleanupObjects) {
			UnityEngine.Object.Destroy(o);
		}
		mCleanupObjects.Clear();
	}
}
