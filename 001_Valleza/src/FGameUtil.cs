using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines and end-of-frame calls for code that is no component itself, on an object of
/// its own that lasts the whole run.
/// </summary>
public class FGameUtil : MonoBehaviour
{
    private static FGameUtil mInstance;

    private static FGameUtil Instance
    {
        get
        {
            if (!mInstance)
            {
                GameObject go = new GameObject("FGameUtil");
                DontDestroyOnLoad(go);
                mInstance = go.AddComponent<FGameUtil>();
            }
            return mInstance;
        }
    }

    public static new Coroutine StartCoroutine(IEnumerator routine)
    {
        return ((MonoBehaviour)Instance).StartCoroutine(routine);
    }

    public static void ExecuteAtEndOfFrame(Action action)
    {
        StartCoroutine(AtEndOfFrame(action));
    }

    private static IEnumerator AtEndOfFrame(Action action)
    {
        yield return new WaitForEndOfFrame();
        action();
    }
}
