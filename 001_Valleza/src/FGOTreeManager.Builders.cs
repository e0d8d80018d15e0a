//
// FGOTreeManager.Builders.cs
//
// Manager for creating GO trees (for stuff like items)
//

using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public partial class FGOTreeManager
{
    /// <summary>
    /// Builds game object trees from named build delegates. Define registers each delegate under a
    /// name, and Init runs the static methods marked GOTreeInit. Build stores a fresh instance and
    /// the item in static temp fields, then calls the delegate. The delegate calls the command
    /// methods, which fill those fields. Base has to run before Attachment or SkinnedAttachment,
    /// because both read the cloned base. After the delegate returns, Build applies scalers, queued
    /// texture, material and colour changes, the init animation and shadow-plane hiding, then
    /// clears the temp state, so the commands only work inside a build method.
    /// </summary>
    public static Dictionary<string, FGOTreeBuilder> mBuilders = new Dictionary<string, FGOTreeBuilder>();
    /// <summary>
    /// Set only while Build is running. The commands dereference it, so calling them outside a
    /// build method fails with a null reference.
    /// </summary>
    public static FGOTreeInstance mTempTreeInstance = null;
    /// <summary>
    /// Set by Base from the first SkinnedMeshRenderer found in the prefab. SkinnedAttachment uses
    /// it when no mesh name is given. Build resets it before and after each build.
    /// </summary>
    public static string mDefaultMeshName = null;
    /// <summary>
    /// These queues, like the two below, are filled by commands during a build and applied in Build
    /// after the build method returns. They are then cleared so the next build starts empty.
    /// </summary>
    public static List<FReplaceTextureEntry> mTempReplaceTextures = new List<FReplaceTextureEntry>();
    public static List<FReplaceMaterialEntry> mTempReplaceMaterials = new List<FReplaceMaterialEntry>();
    public static List<FTransformColorEntry> mTempTransformColors = new List<FTransformColorEntry>();
    /// <summary>
    /// When true and the item has a Player, Build uses the player's colour and ignores the queued
    /// transform colours.
    /// </summary>
    public static bool mTempPlayerColor = false;

    /// <summary>
    /// Searches public and non-public static methods of this class only. Invoke(null, null) passes
    /// no arguments, so each marked method must take no parameters.
    /// </summary>
    public static void Init()
    {
        // This method uses reflection to call every method marked with the GOTreeInit attribute.
        MethodInfo[] methods = typeof(FGOTreeManager).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
        foreach (MethodInfo m in methods)
        {
            object[] attributes = m.GetCustomAttributes(typeof(GOTreeInit), false);
            if (attributes.Length > 0)
            {
                m.Invoke(null, null);
            }
        }
    }
    
    public static void Define(string name, FGOTreeBuilder.BuildMethodDelegate buildMethod)
    {
        // Dictionary.Add throws ArgumentException if the name is already defined, so each name can
        // be registered only once.
        mBuilders.Add(name, new FGOTreeBuilder(buildMethod));
    }
    public static FGOTreeBuilder GetBuilder(string name)
    {
        FGOTreeBuilder builder;
        // An unknown name gives null, which Build(string, FUnit) passes on as a null result.
        if (mBuilders.TryGetValue(name, out builder))
        {
            return builder;
        }
        else
        {
            return null;
        }
    }

    #region Commands
    
    public static void Base(string name)
    {
        mTempTreeInstance.BasePrefab = FUtil.LoadPrefab(name);
        // If the prefab does not load, the method returns early. Base stays unset and
        // mDefaultMeshName keeps its earlier value.
        if (mTempTreeInstance.BasePrefab == null)
        {
            return;
        }
        // The clone is the object returned to the caller. BasePrefab is kept so Attachment can
        // resolve attach points against it.
        mTempTreeInstance.Base = mTempTreeInstance.BasePrefab.Clone();

        // Remember the name of the first skinned mesh we find, it will be the default name
        // to use when doing skinned attachments.
        SkinnedMeshRenderer mesh = mTempTreeInstance.BasePrefab.GetComponentInChildrenWithInactive<SkinnedMeshRenderer>();
        if (mesh != null)
        {
            mDefaultMeshName = mesh.name;
        }
    }
    
    public static void ReplaceTexture(string oldTexture, string newTexture)
    {
        mTempReplaceTextures.Add(new FReplaceTextureEntry(oldTexture, newTexture));
    }
    
    public static void ReplaceMaterial(string oldMaterial, string newMaterial)
    {
        mTempReplaceMaterials.Add(new FReplaceMaterialEntry(oldMaterial, newMaterial));
    }
    
    public static GameObject Attachment(string attachPointName, string attachmentName)
    {
        // Reads Base and BasePrefab, so Base must already have been called in this build method.
        return mTempTreeInstance.Base.AddAttachment(attachPointName, attachmentName, mTempTreeInstance.BasePrefab);
    }

    public static GameObject SkinnedAttachment(string attachmentName, string attachToMeshName = null)
    {
        // For example, SkinnedAttachment("Cape") attaches to the mesh name that Base found.
        // Passing a name overrides it.
        if (attachToMeshName == null)
        {
            attachToMeshName = mDefaultMeshName;
        }
        return mTempTreeInstance.Base.AddSkinnedAttachment(attachmentName, attachToMeshName);
    }
    
    public static void Anchor(float x, float y)
    {
        mTempTreeInstance.AnchorOffset = new Vector2(x, y);
    }

    public static void CanonicalSize(float x, float y)
    {
        mTempTreeInstance.CanonicalSize = new Vector2(x, y);
    }
    
    public static void CanonicalRotation(float x, float y, float z)
    {
        mTempTreeInstance.CanonicalRotation = new Vector3(x, y, z);
    }
    
    public static void HeroPickerRotation(float x, float y, float z)
    {
        mTempTreeInstance.HeroPickerRotation = new Vector3(x, y, z);
    }
    
    public static void HeroPickerScale(float scaleX, float scaleY, float scaleZ)
    {
        mTempTreeInstance.HeroPickerScale = new Vector3(scaleX, scaleY, scaleZ);
    }
    
    public static void MetaMapRotation(float x, float y, float z)
    {
        mTempTreeInstance.MetaMapRotation = new Vector3(x, y, z);
    }
    
    public static void MetaMapScale(float scaleX, float scaleY, float scaleZ)
    {
        mTempTreeInstance.MetaMapScale = new Vector3(scaleX, scaleY, scaleZ);
    }
    
    public static string CustomizationChoice(string defaultItemType, string category)
    {
        FItemType itemType = null;
        // Prefers the type of the item being built. If there is no item or it has no type, the
        // method falls back to the default type named by defaultItemType, and returns null when
        // that is unknown too.
        if (mTempItem != null)
        {
            itemType = mTempItem.Type;
        }
        if (itemType == null)
        {
            itemType = FApp.ItemTypeManager.GetDefaultType(defaultItemType);
            if (itemType == null)
            {
                return null;
            }
        }

        return FCustomizationManager.GetCustomizationChoice(itemType, category, true);
    }

    public static void TransformColor1(Color color, GameObject root = null)
    {
        // The index 1, 2 or 3 picks the _Xform1, _Xform2 or _Xform3 material colour in Build. A
        // null root means the whole tree.
        mTempTransformColors.Add(new FTransformColorEntry(1, color, root));
    }
    
    public static void TransformColor2(Color color, GameObject root = null)
    {
        mTempTransformColors.Add(new FTransformColorEntry(2, color, root));
    }
    
    public static void TransformColor3(Color color, GameObject root = null)
    {
        mTempTransformColors.Add(new FTransformColorEntry(3, color, root));
    }
    
    public static void TransformColor1(string hexColor, GameObject root = null)
    {
        // The hex overloads convert the string with FUtil.ColorFromHex and pass it to the Color
        // overloads above.
        TransformColor1(FUtil.ColorFromHex(hexColor), root);
    }
    
    public static void TransformColor2(string hexColor, GameObject root = null)
    {
        TransformColor2(FUtil.ColorFromHex(hexColor), root);
    }
    
    public static void TransformColor3(string hexColor, GameObject root = null)
    {
        TransformColor3(FUtil.ColorFromHex(hexColor), root);
    }
    
    public static void AnimDef(string animDefName)
    {
        mTempTreeInstance.AnimDef = FAnimDefManager.GetAnimDef(animDefName);
    }
    
    public static void PlayerColor(bool doPlayerColor)
    {
        mTempPlayerColor = doPlayerColor;
    }

    public static FUnit.Genders Gender()
    {
        // Without an item, for example when Build is called with a null unit, the gender falls
        // back to Male.
        if (mTempItem == null)
        {
            return FUnit.Genders.Male;
        }
        return mTempItem.Gender;
    }
    
    #endregion

    public static FGOTreeInstance Build(string name, FUnit item)
    {
        // Get the builder
        FGOTreeBuilder builder = FGOTreeManager.GetBuilder(name);
        // An unknown builder name gives null and no build method runs.
        if (builder == null)
        {
            // Failure
            return null;
        }
        else
        {
            // Call the builder
            return FGOTreeManager.Build(builder, item);
        }
    }

    /// <summary>
    /// The order matters: the temp fields are set before the delegate runs, and the post-processing
    /// reads what the delegate left in them.
    /// </summary>
    public static FGOTreeInstance Build(FGOTreeBuilder builder, FUnit item)
    {
        // Temp storage, stuff will come out of the builder
        mTempTreeInstance = new FGOTreeInstance();

        // Reset
        mDefaultMeshName = null;

        // Set the temp item
        mTempItem = item;

        // Call the build method. This will fill in the temp tree instance
        // along with the temp members.
        builder.BuildMethod(item);

        // Keep the instance to return
        FGOTreeInstance treeInstance = mTempTreeInstance;

        // Perform a bunch of post-build magic:
        
        // Add particle scalers
        FParticleScalerHelper.AddParticleScalerRecursive(mTempTreeInstance.Base);
        
        // Add trail scalers
        FTrailScalerHelper.AddTrailScalerRecursive(mTempTreeInstance.Base);

        // Defer a call to reset particle systems until the end of the frame
        GameObject baseObj = mTempTreeInstance.Base;
        // Captures baseObj rather than reading mTempTreeInstance, because that field is null by
        // the time the end of the frame arrives.
        FGameUtil.ExecuteAtEndOfFrame(() =>
        {
            baseObj.ResetParticleSystemsRecursive();
        });

        // Replace textures
        foreach (var e in mTempReplaceTextures)
        {
            mTempTreeInstance.Base.ReplaceTextureRecursive(e.OldTexture, e.NewTexture);
        }
        mTempReplaceTextures.Clear();

        // Replace materials
        foreach (var e in mTempReplaceMaterials)
        {
            mTempTreeInstance.Base.ReplaceMaterialRecursive(e.OldMaterial, e.NewMaterial);
        }
        mTempReplaceMaterials.Clear();
        
        // Check for player color
        if (mTempPlayerColor && item != null && item.Player != null)
        {
            // With player colour, channels 1 and 3 become white and channel 2 takes the player's
            // colour. Queued transform colours are skipped here but still cleared below.
            mTempTreeInstance.Base.SetMaterialColorRecursive("_Xform1", Color.white);
            mTempTreeInstance.Base.SetMaterialColorRecursive("_Xform2", item.Player.Color);
            mTempTreeInstance.Base.SetMaterialColorRecursive("_Xform3", Color.white);
        }
        else
        {
            // Set transform colors
            foreach (var e in mTempTransformColors)
            {
                string prop;
                switch (e.TransformIndex)
                {
                    case 1: prop = "_Xform1"; break;
                    case 2: prop = "_Xform2"; break;
                    case 3: prop = "_Xform3"; break;
                    // Entries with an index outside 1–3 are skipped without error.
                    default: continue;
                }
                GameObject root = e.Root;
                // A null root applies the colour to the whole built tree.
                if (root == null)
                {
                    root = mTempTreeInstance.Base;
                }
                root.SetMaterialColorRecursive(prop, e.TransformColor);
            }
        }
        mTempTransformColors.Clear();
        // Reset so player colouring does not carry over into the next build.
        mTempPlayerColor = false;

        // Play init animation
        if (mTempTreeInstance.AnimDef != null)
        {
            FAnimEntry animEntry = mTempTreeInstance.AnimDef.SelectForType(FAnimType.InitPlay);
            if (animEntry != null)
            {
                // Passes the base object and animation name as arguments, so the coroutine does
                // not depend on temp fields cleared later in this method.
                FPluginRelay.Instance.StartCoroutine(PlayAnimAtEndOfFrame(mTempTreeInstance.Base, animEntry.Name));
            }
        }

        // Hide shadow planes when shadows are enabled
        if (FConfig.EnableShadows)
        {
            // Walks the whole tree and turns off every object named exactly "ShadowPlane". When
            // real shadows are enabled, these planes would duplicate them.
            baseObj.ApplyFunctionRecursive((GameObject obj) =>
            {
                if (obj.name == "ShadowPlane")
                {
                    obj.SetActive(false);
                }
            });
        }
        
        // Clean up temp
        mTempTreeInstance = null;
        // Clearing the item makes Gender and CustomizationChoice fall back to their defaults if
        // called outside a build.
        mTempItem = null;
        mDefaultMeshName = null;

        // Return the instance
        return treeInstance;
    }

    public static IEnumerator PlayAnimAtEndOfFrame(GameObject target, string anim)
    {
        yield return new WaitForEndOfFrame();
        
        // Runs after the end-of-frame wait. It takes the first Animation in the tree, and if there
        // is none, looks under the "Head" attach point instead. If neither has one, nothing plays.
        Animation a = target.GetComponentInChildren<Animation>();
        if (a == null)
        {
            GameObject attachPoint = target.GetAttachPoint("Head");
            if (attachPoint != null)
            {
                a = attachPoint.GetComponentInChildren<Animation>();
            }
        }
        if (a != null)
        {
            a.Play(anim);
        }
    }
}
