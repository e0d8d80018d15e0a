using System.Collections;
using UnityEngine;

/// <summary>
/// A scene object shown among the nodes: it follows the node's position, and keeps the anchor,
/// canonical size and rotation that its GO tree gives it. It can end itself after a lifespan.
/// </summary>
public class FGameObjectNode : FNode
{
    protected FGameObjectWrapper mWrapper;

    public float AnchorX { get; set; }
    public float AnchorY { get; set; }
    public float CanonicalSizeX { get; set; }
    public float CanonicalSizeY { get; set; }
    public Vector3 CanonicalRotation { get; set; }
    public GameObject GameObj { get { return mWrapper.GO; } }
    public GameObject BasePrefab { get { return mWrapper.BasePrefab; } }

    public FGameObjectNode(GameObject gameObj, bool clone, GameObject basePrefab) : base("GameObjectNode")
    {
        mWrapper = new FGameObjectWrapper(gameObj, clone, basePrefab);
    }

    /// <summary>
    /// A copy of the prefab at the path, such as an effect; no scene object when there is no such
    /// prefab.
    /// </summary>
    public FGameObjectNode(string prefabName) : base("GameObjectNode")
    {
        GameObject prefab = FUtil.LoadPrefab(prefabName);
        mWrapper = new FGameObjectWrapper(prefab, prefab != null, prefab);
    }

    /// <summary>
    /// Destroys the scene object now; the node stays until it is disposed.
    /// </summary>
    public void DestroyGameObject()
    {
        mWrapper.Dispose();
    }

    public override void RedrawInternal(bool shouldForceDirty, bool shouldUpdateDepth, bool wasMatrixDirty, bool wasAlphaDirty)
    {
        if (GameObj != null)
        {
            GameObj.transform.position = new Vector3(x, y, sortZ);
            GameObj.transform.rotation = Quaternion.Euler(CanonicalRotation);
        }
    }

    public void BeginLifespan(float timeInSeconds)
    {
        FGameUtil.StartCoroutine(DoLifespan(timeInSeconds));
    }

    protected IEnumerator DoLifespan(float timeInSeconds)
    {
        yield return new WaitForSeconds(timeInSeconds);
        RemoveFromContainer();
        mWrapper.Dispose();
    }
}
