using System;
using System.Collections.Generic;
using UnityEngine;

public class FSkeletonRemapInfo
{
	public Mesh RemapMesh;
	public Transform RootBone;
	public Transform[] BoneList;
}

public class FSkeletonRemapPair
{
}

public class FSkeletonRemap
{
	// Static class, instances should never be created
	public FSkeletonRemap()
	{
	}
	
	/// <summary>
	/// Always returns null; a caller must check the result or use CreateSkeletonRemap.
	/// </summary>
	public static FSkeletonRemapInfo GetSkeletonRemap(SkinnedMeshRenderer source, SkinnedMeshRenderer dest)
	{
		return null;
	}
	
	/// <summary>
	/// Matches source bones to destination bones by name; the returned mesh is a new copy the
	/// caller owns.
	/// </summary>
	public static FSkeletonRemapInfo CreateSkeletonRemap(SkinnedMeshRenderer source, SkinnedMeshRenderer dest)
	{
		FSkeletonRemapInfo remapInfo = new FSkeletonRemapInfo();
		
		// Duplicate the source mesh
		remapInfo.RemapMesh = GameObject.Instantiate(source.sharedMesh);
		
        // Find the destination bone matching the source root bone
        remapInfo.RootBone = FUtil.FindBone(source.rootBone.name, dest.bones);

		// Holds one entry per source bone in the same order, so the mesh's bone weights still
		// index the right bone.
		Transform[] newBones = new Transform[source.bones.Length];
        for (int i = 0; i < source.bones.Length; ++i)
        {
            Transform bone = source.bones[i];
			
			string boneName = bone.name;
			Transform findBone = FUtil.FindBone(boneName, dest.bones);
			newBones[i] = findBone;
		
            for (int j = bone.childCount - 1; j >= 0; --j)
            {
                // Non-bone children such as attachments are moved under the matched destination
                // bone, which changes the source hierarchy.
                GameObject boneChild = bone.transform.GetChild(j).gameObject;
				if (boneChild == null)
				{
					continue;
				}

				// Skip a child that is itself a bone
				if (new List<Transform>(source.bones).Contains(boneChild.transform))
				{
					continue;
				}
					
				// Remap the child to its new parent
				boneChild.transform.parent = findBone;
            }
        }

		// Store the new bones
		remapInfo.BoneList = newBones;
		
		return remapInfo;
	}
}
