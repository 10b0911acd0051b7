/*
 * Wraps NGUI position tweens so they run on scaled game time, with an ease-in-out variant that can
 * deactivate the object once it arrives.
 */
using UnityEngine;

public class DCTweenPosition
{
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tp = TweenPosition.Begin(go, duration, pos);
        tp.ignoreTimeScale = false;
        return tp;
    }

    public static TweenPosition BeginWithEase(GameObject go, float duration, Vector3 pos)
    {
        // Passing false keeps the object active after it arrives.
        return BeginWithEase(go, duration, pos, false);
    }

    public static TweenPosition BeginWithEase(GameObject go, float duration, Vector3 pos, bool inactiveOnEnd)
    {
        TweenPosition tp = TweenPosition.Begin(go, duration, pos);
        tp.ignoreTimeScale = false;
        tp.method = UITweener.Method.EaseInOut;
        if (inactiveOnEnd)
        {
            // The last argument makes the delegate fire only once, so the object is hidden when
            // this tween finishes and the handler does not stay on the list.
            EventDelegate.Add(tp.onFinished, delegate { 
                NGUITools.SetActiveSelf(go, false); 
            }, true);
        }
        return tp;
    }
}
