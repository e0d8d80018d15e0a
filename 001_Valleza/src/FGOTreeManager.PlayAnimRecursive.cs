using UnityEngine;
using System.Collections;
public partial class FGOTreeManager
{
	#region static IEnumerator PlayAnimAtEndOfFrame(GameObject target, string anim){}
    static IEnumerator PlayAnimAtEndOfFrame(GameObject target, string anim)
	{
		Animation animation;
		float animLength = 0f;
		
		// Waits until the end of the frame; a target destroyed by then compares equal to null and
		// is skipped.
		yield return new WaitForEndOfFrame();
		
		if (target != null)
		{
	      	animation = target.GetComponent< Animation >();
	   		
			// new treeman behavior: don't restart the animation when eg.
			//  party leader is recruited
	      	if (animation == null || !animation.isPlaying)
	      	{
	      		target.PlayAnimRecursive(anim, ref animLength, 1f, false);
	      	}
		}
	}
	#endregion
}
