/*
 * Starts an NGUI scale tween on an object and makes it run on scaled game time rather than real
 * time.
 */
using UnityEngine;

public class DCTweenScale
{
    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tp = TweenScale.Begin(go, duration, scale);
        tp.ignoreTimeScale = false;
        return tp;
    }
}
