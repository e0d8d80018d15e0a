using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// An single impact effect that at its simplest just spawns the given prefab on impact.
/// </summary>
public class FImpactEffect
{
    protected string mName = null;
    protected string mSoundSet = null;
    protected FAnimTagSpawn mSpawn = null;
    protected FCameraShakeParams mCameraShake = null;

    /// <summary>
    /// Name of the effect.
    /// </summary>
    public string Name { get { return mName; } }

    /// <summary>
    /// Name of a sound set to play on the effect.
    /// </summary>
    public string SoundSet { get { return mSoundSet; } }

    /// <summary>
    /// Get the spawn information.
    /// </summary>
    public FAnimTagSpawn Spawn { get { return mSpawn;} }

    /// <summary>
    /// Process an FAnimTagSpawn by instancing the prefab specified on an FUnit. Builds a GoTree instance or instantiates the prefab instead and returns an FGameObjectWrapper.
    /// </summary>
    /// <param name="spawn">The FAnimTagSpawn containing gotree and prefab data.</param>
    /// <param name="target">The FUnit the prefab will be attached to.</param>
    /// <param name="overrideAttachBone">Overrides where the prefab is attached by name if set. Must contain a valid name.</param>
    public static FGameObjectWrapper ProcessSpawnTag(FAnimTagSpawn spawn, FUnit target, string overrideAttachBone = null)
    {
        return ProcessSpawnTag(spawn, target, Vector3.zero, Quaternion.identity, overrideAttachBone, false);
    }

    /// <summary>
    /// Process an FAnimTagSpawn by instancing the prefab specified at a position and rotation.
    /// </summary>
    /// <param name="spawn">The FAnimTagSpawn containing gotree and prefab data.</param>
    /// <param name="pos">The position to spawn the prefab at.</param>
    /// <param name="rotation">The rotation to spawn the prefab at.</param>
    public static FGameObjectWrapper ProcessSpawnTag(FAnimTagSpawn spawn, Vector3 pos, Quaternion rotation)
    {
        return ProcessSpawnTag(spawn, null, pos, rotation, null, false);
    }

    /// <summary>
    /// Internal function to deal with various different ways of processing spawns.
    /// </summary>
    /// <param name="spawn">The FAnimTagSpawn containing gotree and prefab data.</param>
    /// <param name="target">The FUnit the prefab will be attached to.</param>
    /// <param name="pos">The position to spawn the prefab at.</param>
    /// <param name="rotation">The rotation to spawn the prefab at.</param>
    /// <param name="overrideAttachBone">Overrides where the prefab is attached by name if set if an FUnit is present. Must contain a valid name.</param>
    /// <param name="maintainWorldSpaceRotation">Whether or not to maintain the rotation once it has been set in world space.</param>
    protected static FGameObjectWrapper ProcessSpawnTag(FAnimTagSpawn spawn, FUnit target, Vector3 pos, Quaternion rotation,
                                                        string overrideAttachBone, bool maintainWorldSpaceRotation)
    {
        // A null spawn yields null without touching the target, so callers can pass an effect's
        // optional spawn straight through.
        if (spawn == null) { return null; }
        // Unique spawns are skipped when the target already carries this prefab, so repeated
        // impacts do not stack copies; the check only runs when there is a target.
        if (spawn.Unique && target != null && target.HasAttachment(spawn.Prefab)) { return null; }

        FGameObjectWrapper go = null;
        // A GO tree needs a unit to build against, so with no target the prefab branch is used
        // even when a tree is defined.
        if (spawn.GOTree != null && target != null)
        {
            // Build a tree
            FGOTreeInstance treeInst = FGOTreeManager.Build(spawn.GOTree, target);
            go = new FGameObjectWrapper(treeInst.Base, false, treeInst.BasePrefab);
            // The built tree is renamed after the unit's log name, unlike plain prefab instances.
            go.GO.name = target.LogName;
            go.Unit = target;
            go.AnimDef = treeInst.AnimDef;
        }
        else if (spawn.Prefab != null)
        {
            go = new FGameObjectWrapper(spawn.Prefab, true, spawn.Prefab);
            go.Unit = target;
        }

        if (go != null)
        {
            // Stays false when there is no target or the unit refuses the attachment, which sends
            // the object to the world fallback below.
            bool attached = false;

            if (target != null)
            {
                go.RemoveOnAnimChange = spawn.RemoveOnAnimChange;

                // An override bone replaces the spawn's own SpawnAt point entirely rather than
                // being tried first.
                if (overrideAttachBone != null)
                {
                    attached = target.AddAttachment(go, overrideAttachBone, maintainWorldSpaceRotation);
                }
                else
                {
                    attached = target.AddAttachment(go, spawn.SpawnAt, maintainWorldSpaceRotation);
                }
            }

            // Unattached objects are parented to the world and placed by hand: at the target's
            // position if there is one, else at pos. The rotation passed in is applied in both
            // cases.
            if (!attached)
            {
                if (FApp.World != null) { FApp.World.AddAttachment(go); }
                if (target != null) { go.SetPosition(target.Position); }
                else { go.SetPosition(pos); }
                go.SetRotation(rotation);

            }

            // A negative lifespan means the object lives until removed some other way; zero still
            // starts a lifespan.
            if (spawn.Lifespan >= 0.0f) { go.BeginLifespan(spawn.Lifespan); }
        }

        return go;
    }

    /// <summary>
    /// Process an animation tag for a an impact effect.
    /// </summary>
    /// <param name="tag">The animation tag data.</param>
    /// <param name="target">The FUnit the effect will be attached to.</param>
    public static void ProcessImpactEffectTag(FAnimTagImpactEffect tag, FUnit target)
    {
        if (tag == null || target == null) { return; }

        // Unknown effect names are ignored silently rather than reported.
        FImpactEffect effect = FImpactEffectManager.GetImpactEffect(tag.ImpactEffectName);
        if (effect == null) { return; }

        effect.SpawnOnTarget(target);
    }

    /// <summary>
    /// Spawn an effect at the specified position.
    /// </summary>
    /// <param name="pos">The position to spawn the effect.</param>
    public FGameObjectWrapper SpawnAtPosition(Vector3 pos)
    {
        FGameObjectWrapper go = null;

        if (mSpawn != null)
        {
            go = ProcessSpawnTag(mSpawn, pos, Quaternion.identity);
        }

        // Sound and camera shake play even when there is no spawn, or the spawn produced nothing,
        // so an effect may be sound or shake only.
        if (FUtil.Valid(mSoundSet))
        {
            FApp.SoundManager.PlaySoundSetAtPoint(mSoundSet, pos);
        }

        if (mCameraShake != null)
        {
            mCameraShake.Apply();
        }

        return go;
    }

    /// <summary>
    /// Spawn an effect at the specified position with a specified rotation.
    /// </summary>
    /// <param name="pos">The position to spawn the effect.</param>
    /// <param name="rotation">The rotation to spawn the effect.</param>
    public FGameObjectWrapper SpawnAtPosition(Vector3 pos, Quaternion rotation)
    {
        FGameObjectWrapper go = null;

        if (mSpawn != null)
        {
            go = ProcessSpawnTag(mSpawn, pos, rotation);
        }

        if (FUtil.Valid(mSoundSet))
        {
            FApp.SoundManager.PlaySoundSetAtPoint(mSoundSet, pos);
        }

        if (mCameraShake != null)
        {
            mCameraShake.Apply();
        }

        return go;
    }

    /// <summary>
    /// Spawn an effect on an FUnit.
    /// </summary>
    /// <param name="target">The FUnit the effect will spawn on.</param>
    /// <param name="overrideAttachBone">Overrides where the prefab is attached by name if set. Must contain a valid name.</param>
    /// <param name="maintainWorldSpaceRotation">Whether or not to maintain the rotation once it has been set in world space.</param>
    public FGameObjectWrapper SpawnOnTarget(FUnit target, string overrideAttachBone = null, bool maintainWorldSpaceRotation = false)
    {
        // A null target returns before sound or shake, unlike the position overloads which always
        // play them.
        if (target == null) { return null; }

        FGameObjectWrapper go = null;

        if (mSpawn != null)
        {
            go = ProcessSpawnTag(mSpawn, target, Vector3.zero, Quaternion.identity, overrideAttachBone, maintainWorldSpaceRotation);
        }

        if (FUtil.Valid(mSoundSet))
        {
            FApp.SoundManager.PlaySoundSetAtPoint(mSoundSet, target.Position);
        }

        if (mCameraShake != null)
        {
            mCameraShake.Apply();
        }

        return go;
    }


    /// <summary>
    /// Spawn an effect on an FSquad
    /// </summary>
    /// <param name="squad">The FSquad the effect will spawn on.</param>
    public FGameObjectWrapper SpawnOnTarget(FSquad squad)
    {
        if (squad == null) { return null; }

        // Only the first unit in the squad receives the visual, while the sound plays at the
        // squad's position.
        FUnit unit = squad.GetUnitByIndex(0);
        // An empty squad plays nothing at all, not even sound or shake.
        if (unit == null) { return null; }

        FGameObjectWrapper go = null;

        if (mSpawn != null)
        {
            // Goes through the public overload, so the squad form never uses an override bone or
            // keeps world-space rotation.
            go = ProcessSpawnTag(mSpawn, unit, null);
        }

        if (FUtil.Valid(mSoundSet))
        {
            FApp.SoundManager.PlaySoundSetAtPoint(mSoundSet, squad.Position);
        }

        if (mCameraShake != null)
        {
            mCameraShake.Apply();
        }

        return go;
    }

    /// <summary>
    /// Spawn a node at an FNode.
    /// </summary>
    /// <param name="node">The FNode the node will spawn on.</param>
    /// <param name="lifespan">The lifespan of the node if positive.</param>
    public FNode SpawnNode(FNode node, float lifespan = -1.0f)
    {
        if(mSpawn == null)
        {
            return null;
        }
        
        FGameObjectNode goNode = null;

        // Trees here are built with no unit, and the tree's anchor, canonical size and rotation
        // are copied onto the node for layout.
        if (mSpawn.GOTree != null)
        {
            // Build a tree
            FGOTreeInstance treeInst = FGOTreeManager.Build(mSpawn.GOTree, null);
            goNode = new FGameObjectNode(treeInst.Base, false, treeInst.BasePrefab);
            goNode.AnchorX = treeInst.AnchorOffset.x;
            goNode.AnchorY = treeInst.AnchorOffset.y;
            goNode.CanonicalSizeX = treeInst.CanonicalSize.x;
            goNode.CanonicalSizeY = treeInst.CanonicalSize.y;
            goNode.CanonicalRotation = treeInst.CanonicalRotation;
        }
        else if (mSpawn.Prefab != null)
        {
            goNode = new FGameObjectNode(mSpawn.Prefab, true, mSpawn.Prefab);
        }

        // Position
        if (goNode != null)
        {
            if (node != null)
            {
                // The new node sorts relative to the host node by the spawn's Z offset.
                goNode.sortZ = node.sortZ + mSpawn.ZOffset;

                bool setFromNode = true;

                if (mSpawn.SpawnAt != null)
                {
                    // SpawnAt is looked up in the nearest game object node found from the host;
                    // when no locator is found, the host node's position is used.
                    FGameObjectNode parentGONode = node.FindNodeOfType<FGameObjectNode>();

                    if (parentGONode != null && parentGONode.GameObj != null)
                    {
                        GameObject locator = null;
                        // With a known base prefab the search is limited to matches under that
                        // prefab, so same-named children from other prefabs are skipped.
                        if (parentGONode.BasePrefab != null)
                        {
                            locator = parentGONode.GameObj.FindFirstRecursiveMatchingPrefab(mSpawn.SpawnAt, parentGONode.BasePrefab);
                        }
                        else
                        {
                            locator = parentGONode.GameObj.FindFirstRecursive(mSpawn.SpawnAt);
                        }

                        if (locator != null)
                        {
                            // Only x and y are taken from the locator's world position; depth is
                            // controlled by sortZ.
                            goNode.Position = new Vector2(locator.transform.position.x, locator.transform.position.y);
                            setFromNode = false;
                        }
                    }
                }
                
                if (setFromNode)
                {
                    goNode.Position = node.Position;
                }
            }

            // A caller lifespan of zero or more overrides the spawn's own lifespan; only negative
            // values fall back to it.
            if (lifespan >= 0.0f)
            {
                goNode.BeginLifespan(lifespan);
            }
            else if (mSpawn.Lifespan >= 0.0f)
            {
                goNode.BeginLifespan(mSpawn.Lifespan);
            }
        }

        if (FUtil.Valid(mSoundSet))
        {
            // Node spawns play the sound without a position, unlike the world-space spawns.
            FApp.SoundManager.PlaySoundSet(mSoundSet);
        }

        if (mCameraShake != null)
        {
            mCameraShake.Apply();
        }

        return goNode;
    }

    /// <summary>
    /// Load this FImpactEffect from an XmlElement
    /// </summary>
    /// <param name="root">The root element.</param>
    /// <returns>True if successful, false otherwise.</returns>
    public bool LoadXml(XmlElement root)
    {
        mName = root.GetAttrib("Name");

        foreach (XmlNode n in root.ChildNodes)
        {
            if (n.NodeType != XmlNodeType.Element) {
                continue;
            }

            XmlElement child = n as XmlElement;

            // If an element appears more than once, the last one wins, since each replaces the
            // field.
            if (n.Name == "Spawn")
            {
                mSpawn = new FAnimTagSpawn();
                mSpawn.LoadXml(child);
            }
            else if (n.Name == "Sound")
            {
                // A Sound element without a Name leaves an empty set, which the Valid checks treat
                // as no sound.
                mSoundSet = child.GetAttrib("Name", string.Empty);
            }
            else if (n.Name == "CameraShake")
            {
                mCameraShake = new FCameraShakeParams();
                mCameraShake.LoadXml(child);
            }
        }

        return true;
    }
}

/// <summary>
/// The params for a camera shake effect.
/// </summary>
public class FCameraShakeParams
{
    protected float mDuration = 0;
    protected float mMagnitude = 0;
    protected float mFrequency = 1.0f;

    /// <summary>
    /// Load the params from an XmlElement.
    /// </summary>
    /// <param name="root">The root element.</param>
    /// <returns>True if successful, false otherwise.</returns>
    public bool LoadXml(XmlElement root)
    {
        // Missing attributes keep the defaults: zero duration and magnitude, frequency 1.
        mDuration = root.GetAttrib("Duration", mDuration);
        mFrequency = root.GetAttrib("Frequency", mFrequency);
        mMagnitude = root.GetAttrib("Magnitude", mMagnitude);

        return true;
    }

    /// <summary>
    /// Applies the camera shake using the values specified.
    /// </summary>
    public void Apply()
    {
        if (FApp.World == null) { return; }

        FApp.World.ShakeCamera(mDuration, mFrequency, mMagnitude);
    }
}

/// <summary>
/// A building impact effect set which contains a small, medium and large effect.
/// </summary>
public class FBuildingImpactEffectSet
{
    public enum BuildingImpactTypes
    {
        Small,
        Medium,
        Large,
        NumTypes,
    };

    protected string mName = null;
    /// <summary>
    /// The array is sized by the NumTypes sentinel, so new sizes must be added before it.
    /// </summary>
    protected FImpactEffect[] mImpactEffects = new FImpactEffect[(int)BuildingImpactTypes.NumTypes];

    /// <summary>
    /// The name of the set.
    /// </summary>
    public string Name { get { return mName; } }

    /// <summary>
    /// Load this building impact set from a root element.
    /// </summary>
    /// <param name="root">The root element.</param>
    /// <returns>True if successful, false otherwise.</returns>
    public bool LoadXml(XmlElement root)
    {
        mName = root.GetAttrib("Name");

        for (int i = 0; i < (int)BuildingImpactTypes.NumTypes; ++i)
        {
            // Each size is read from an attribute named after the enum member, such as
            // Small="EffectName". Effects must already be loaded, so sets must come after the
            // effects they name in the data.
            mImpactEffects[i] = FImpactEffectManager.GetImpactEffect(root.GetAttrib(Enum.GetName(typeof(BuildingImpactTypes), i)));
        }
        
        return true;
    }

    /// <summary>
    /// Get an impact effect using an enum.
    /// </summary>
    /// <param name="impactType">The type of impact (small, medium, large).</param>
    public FImpactEffect GetImpactEffect(BuildingImpactTypes impactType)
    {
        if (mImpactEffects == null) { return null; }
        // Guards the sentinel and larger values; negative casts are not checked.
        if (impactType >= BuildingImpactTypes.NumTypes) { return null; }

        return mImpactEffects[(int)impactType];
    }
};


/// <summary>
/// Administrator class of all impact effect data.
/// </summary>
public class FImpactEffectManager
{
    /// <summary>
    /// Initialize the impact effect manager. Loads everything in from data.
    /// </summary>
    public static bool Init()
    {
        XmlElement root = FUtil.LoadXmlAsset("Data/ImpactEffects");
        if (root == null) { return false; }

        return LoadXml(root);
    }

    /// <summary>
    /// Load the impact effects from a root XmlElement.
    /// </summary>
    /// <param name="root">The root element.</param>
    /// <returns>True when done.</returns>
    public static bool LoadXml(XmlElement root)
    {
        foreach (XmlNode n in root.ChildNodes)
        {
            if (n.NodeType != XmlNodeType.Element) {
                continue;
            }

            if (n.Name == "ImpactEffect")
            {
                FImpactEffect effect = new FImpactEffect();
                if (!effect.LoadXml(n as XmlElement))
                {
                    continue;
                }

                // Add throws on a duplicate or null name, which aborts the rest of the load.
                mImpactEffects.Add(effect.Name, effect);
            }
            else if (n.Name == "BuildingImpactSet")
            {
                FBuildingImpactEffectSet set = new FBuildingImpactEffectSet();
                if (!set.LoadXml(n as XmlElement))
                {
                    continue;
                }

                mBuildingImpactSets.Add(set.Name, set);
            }
        }

        return true;
    }

    /// <summary>
    /// Impact effects keyed by their respective name.
    /// </summary>
    protected static Dictionary<string, FImpactEffect> mImpactEffects = new Dictionary<string, FImpactEffect>();

    /// <summary>
    /// Building impact sets keyed by their respective name.
    /// </summary>
    protected static Dictionary<string, FBuildingImpactEffectSet> mBuildingImpactSets =
                                    new Dictionary<string, FBuildingImpactEffectSet>();

    /// <summary>
    /// Get an impact effect by name.
    /// </summary>
    /// <param name="name">The name of the impact effect.</param>
    public static FImpactEffect GetImpactEffect(string name)
    {
        if (name == null) { return null; }

        FImpactEffect ret;
        if (!mImpactEffects.TryGetValue(name, out ret))
        {
            return null;
        }

        return ret;
    }

    /// <summary>
    /// Get a building impact effect given a set name and an impact type.
    /// </summary>
    /// <param name="buildingSetName">The name of the building set.</param>
    /// <param name="impactType">The impact type to look up.</param>
    public static FImpactEffect GetBuildingImpactEffect(string buildingSetName, FBuildingImpactEffectSet.BuildingImpactTypes impactType)
    {
        if (buildingSetName == null) { return null; }

        FBuildingImpactEffectSet set;
        if (!mBuildingImpactSets.TryGetValue(buildingSetName, out set))
        {
            return null;
        }

        return set.GetImpactEffect(impactType);
    }
}
