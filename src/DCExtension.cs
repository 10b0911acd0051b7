/*
 * Static extension helpers for lists, byte arrays, Transforms, GameObjects and NGUI tweeners; each
 * helper stands alone and none keeps state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Extension util
/// </summary>
public static class DCExtension
{
    public static void shuffle<T>(this IList<T> list)
    {
        System.Random rng = new System.Random();
        int n = list.Count;
        // Fisher–Yates: walking n down from Count, slot n is swapped with a random slot in 0..n,
        // e.g. Count 3 picks k in 0..2 for index 2, then k in 0..1 for index 1. Lists of 0 or 1
        // items are left unchanged.
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    public static string ToHex(this byte[] bytes, Boolean upperCase)
    {
        StringBuilder result = new StringBuilder(bytes.Length*2);

        // Each byte becomes exactly two hex digits, e.g. 0x0A gives "0a" or "0A", so the output is
        // twice the input length.
        for (int i = 0; i < bytes.Length; i++)
            result.Append(bytes[i].ToString(upperCase ? "X2" : "x2"));

        return result.ToString();
    }

    public static void removeAllChildren(this Transform parent)
    {
        // Children are visited from the last index down; Destroy is deferred to the end of the
        // frame.
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            GameObject.Destroy(parent.GetChild(i).gameObject);
        }
    }

    public static void removeAllChildren(this Transform parent, bool immediate)
    {
        if (!immediate)
        {
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                GameObject.Destroy(parent.GetChild(i).gameObject);
            }
        }
        else
        {
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                // DestroyImmediate removes each child at once, so walking backward keeps the
                // remaining indices valid.
                GameObject.DestroyImmediate(parent.GetChild(i).gameObject);
            }
        }
    }

    public static GameObject placeIn(this GameObject obj, Transform parent, Vector3 localPosition = default(Vector3))
    {
        // Scale is reset to one after reparenting so the object keeps no scale adjusted for its
        // previous parent; localPosition defaults to the parent's origin.
        obj.transform.parent = parent;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = localPosition;
        return obj;
    }

    /// <summary>
    /// Extensions the method can wait tweener
    /// </summary>
    /// <remarks>Must add a delegate to tweener.onFinished</remarks>
    /// <returns>The wait tweener.</returns>
    /// <param name="tween">Tween.</param>
    public static IEnumerator waitTweener(this UITweener tween)
    {
        bool done = false;
        // The handler is added as one-shot, so it removes itself after the first onFinished; the
        // loop yields one frame at a time until the flag is set and keeps waiting as long as the
        // tween does not finish.
        EventDelegate.Add(tween.onFinished, delegate ()
        {
            done = true;
        }, true);

        while (!done)
        {
            yield return null;
        }
    }
}
