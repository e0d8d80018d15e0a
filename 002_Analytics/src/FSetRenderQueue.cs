/*
 * Reapplies RenderQueue to this object's materials, recursively, on every frame.
 */
using UnityEngine;

public class FSetRenderQueue : MonoBehaviour
{
	public int RenderQueue = 4000;	
	
	public void Update()
	{
		gameObject.SetMaterialRenderQueueRecursive(RenderQueue);
	}
}
