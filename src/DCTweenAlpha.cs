/*
 * Starts an NGUI alpha tween on an object and makes it run on scaled game time, so it slows or
 * speeds with Time.timeScale.
 */
using UnityEngine;

public class DCTweenAlpha
{
    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha ta = TweenAlpha.Begin(go, duration, alpha);
        ta.ignoreTimeScale = false;
        return ta;
    }
}
