/*
 * Tests that the framework's components act through the engine's frames. They cover destroying
 * linked objects together with their owner, remapping a skeleton by bone name, setting render
 * queues down a hierarchy, scaling trails and particles by the object's x scale, and scrolling
 * texture offsets over time. Each test starts from Engine.Restart and advances time with
 * EngineLoop.Step.
 */
using UnityEngine;
using Xunit;

namespace Valleza.Tests.Utilities
{
	/// <summary>
	/// The framework's components, attached by the engine to objects and run with its frames.
	/// </summary>
	public class ComponentTests
	{
		private static Material WithMaterial (GameObject go)
		{
			Material material = new Material ();
			go.AddComponent<Renderer> ().materials = new[] { material };
			return material;
		}

		private static SkinnedMeshRenderer Skinned (params string[] boneNames)
		{
			SkinnedMeshRenderer skin = new GameObject ("Body").AddComponent<SkinnedMeshRenderer> ();
			skin.sharedMesh = new Mesh ();
			// Each bone is a new object named after its entry, and the first name becomes the root
			// bone.
			skin.bones = System.Array.ConvertAll (boneNames, name => new GameObject (name).transform);
			skin.rootBone = skin.bones [0];
			return skin;
		}

		[Fact]
		public void A_cleanup_helper_destroys_its_objects_with_its_owner ()
		{
			Engine.Restart ();
			GameObject owner = new GameObject ("Owner");
			GameObject effect = new GameObject ("Effect");
			owner.AddComponent<FCleanupHelper> ().AddCleanupObject (effect);

			Object.Destroy (owner);
			EngineLoop.Step (0.1f);
			// Two frames are stepped: the owner's destruction only completes on the first one, and
			// the effect it destroys in turn completes on the second. A destroyed object then
			// tests false.
			EngineLoop.Step (0.1f);

			Assert.False (effect);
		}

		[Fact]
		public void A_skeleton_is_remapped_onto_the_bones_of_the_same_names_with_its_attachments ()
		{
			Engine.Restart ();
			SkinnedMeshRenderer source = Skinned ("Hip", "Arm");
			SkinnedMeshRenderer dest = Skinned ("Arm", "Hip");
			Transform shield = new GameObject ("Shield").transform;
			shield.SetParent (source.bones [1], false);
			Transform banner = new GameObject ("Banner").transform;
			banner.SetParent (source.bones [1], false);

			// Bones are matched by name. The source root "Hip" is dest.bones[1], and the source
			// order Hip, Arm becomes dest[1], dest[0]. Children of the source "Arm" move onto the
			// destination's "Arm", which is dest.bones[0].
			FSkeletonRemapInfo remap = FSkeletonRemap.CreateSkeletonRemap (source, dest);

			Assert.Same (dest.bones [1], remap.RootBone);
			Assert.Equal (new[] { dest.bones [1], dest.bones [0] }, remap.BoneList);
			Assert.Same (dest.bones [0], shield.parent);
			Assert.Same (dest.bones [0], banner.parent);
		}

		[Fact]
		public void A_render_queue_is_set_on_the_materials_of_the_object_and_its_children ()
		{
			Engine.Restart ();
			GameObject parent = new GameObject ("Parent");
			GameObject child = new GameObject ("Child");
			child.transform.SetParent (parent.transform, false);
			Material parentMaterial = WithMaterial (parent);
			Material childMaterial = WithMaterial (child);
			parent.AddComponent<FSetRenderQueue> ().RenderQueue = 3100;

			// The queue is applied on a frame, not when the component is added.
			EngineLoop.Step (0.1f);

			Assert.Equal (3100, parentMaterial.renderQueue);
			Assert.Equal (3100, childMaterial.renderQueue);
		}

		[Fact]
		public void Trail_widths_and_particle_sizes_follow_the_object_s_scale ()
		{
			Engine.Restart ();
			GameObject root = new GameObject ("Root");
			GameObject trailObject = new GameObject ("Trail");
			trailObject.transform.SetParent (root.transform, false);
			TrailRenderer trail = trailObject.AddComponent<TrailRenderer> ();
			trail.startWidth = 2f;
			trail.endWidth = 0.5f;
			ParticleSystem particles = trailObject.AddComponent<ParticleSystem> ();
			particles.startSize = 4f;
			root.transform.localScale = new Vector3 (3f, 1f, 1f);

			// Widths and sizes are multiplied by the x scale: 2 times 3 gives 6, 0.5 times 3 gives
			// 1.5, and 4 times 3 gives 12. Calling AddTrailScalerRecursive a second time adds no
			// second scaler and does not scale the trail again.
			root.AddTrailScalerRecursive ();
			root.AddParticleScalerRecursive ();
			root.AddTrailScalerRecursive ();
			Assert.Equal (6f, trail.startWidth);
			Assert.Equal (1.5f, trail.endWidth);
			Assert.Equal (12f, particles.startSize);
			Assert.Single (trailObject.GetComponentsInChildren<FTrailScaler> ());

			root.transform.localScale = new Vector3 (0.5f, 1f, 1f);
			EngineLoop.Step (0.1f);
			// On the next frame the base values are scaled again, not the scaled ones: 2 times 0.5
			// gives 1. Scaling the current 6 by 0.5 would have given 3.
			Assert.Equal (1f, trail.startWidth);
			Assert.Equal (0.25f, trail.endWidth);
			Assert.Equal (2f, particles.startSize);
		}

		[Fact]
		public void Texture_offsets_scroll_with_time ()
		{
			Engine.Restart ();
			GameObject belt = new GameObject ("Belt");
			Material material = WithMaterial (belt);
			FAnimateUVOffset scroll = belt.AddComponent<FAnimateUVOffset> ();
			scroll.UVAnimationRate = new Vector2 (0f, 2f);

			// Four steps of 0.25 seconds make one second, and at a rate of 2 the y offset becomes
			// 2 on both the main and the bump texture, to three decimals.
			for (int i = 0; i < 4; i++) {
				EngineLoop.Step (0.25f);
			}

			Assert.Equal (2f, material.GetTextureOffset ("_MainTex").y, 3);
			Assert.Equal (2f, material.GetTextureOffset ("_BumpMap").y, 3);
		}
	}
}
