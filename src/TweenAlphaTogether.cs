/*
 * Keeps alpha fades in step across objects that share a key. sync copies the progress of a hidden
 * shared TweenAlpha onto an object's own TweenAlpha; the shared tween is made on first use of each
 * key. The group API instead keeps one hidden TweenAlphaTogether per key. Its once-style fade
 * follows a curve that rises, holds and falls, and drives every registered ITweenGroup. At each
 * finish, next moves a cycling index forward, tells every member, and restarts all their fades
 * together. startGroup must run before addToGroup, which does nothing for an unknown key.
 */
using UnityEngine;
using System.Collections.Generic;

public class TweenAlphaTogether : DCBase
{
    private TweenAlpha tweenAlpha;
    private int currentIndex;
    private int groupLength;
    private List<ITweenGroup> groups = new List<ITweenGroup>();

    private static Dictionary<string, TweenAlpha> sharedTweener = null;
    private static Dictionary<string, TweenAlphaTogether> sharedGroup = new Dictionary<string, TweenAlphaTogether>();

    /// <summary>
    /// Alpha rises over the first 12.5% of a cycle, stays full until 86.5%, and is zero again by
    /// 99%. With a 2 s duration, for example, it is fully visible from 0.25 s to 1.73 s.
    /// </summary>
    private static AnimationCurve groupAnimationCurve = new AnimationCurve(
        new Keyframe(0f, 0f, 0f, 0f),
        new Keyframe(0.125f, 1f, 0f, 0f),
        new Keyframe(0.865f, 1f, 0f, 0f),
        new Keyframe(0.99f, 0f, 0f, 0f),
        new Keyframe(1f, 0f, 0f, 0f)
    );

    public static void sync(GameObject o, string key, float duration, UITweener.Style style)
    {
        TweenAlpha manualTweener = o.GetComponent<TweenAlpha>();
        // Objects without their own TweenAlpha are left untouched.
        if(manualTweener == null) return;
        TweenAlpha onGoingTweener = getOnGoingOne(key, duration, style);
        // duration and style apply only when a key's shared tweener is first made; after that,
        // only its progress is copied.
        manualTweener.tweenFactor = onGoingTweener.tweenFactor;
    }
    
    private static TweenAlpha getOnGoingOne(string key, float duration, UITweener.Style style)
    {
        if (sharedTweener == null)
        {
            sharedTweener = new Dictionary<string, TweenAlpha>();
        }
        bool sharedTweenerOk = sharedTweener.ContainsKey(key);
        // Unity's null check also treats a destroyed tweener as null, so a new one is made in its
        // place.
        if (sharedTweenerOk && sharedTweener[key] != null)
        {
            return sharedTweener[key];
        }

        GameObject target = new GameObject("shared tweener "+key);
        // The hidden object gets a small UIWidget, so the shared tween has an alpha to drive.
        UIWidget widget = target.AddComponent<UIWidget>();
        widget.width = 2;
        widget.height = 2;
        TweenAlpha tweenAlpha = DCTweenAlpha.Begin(target, duration, 1.0f);
        tweenAlpha.style = style;
        sharedTweener[key] = tweenAlpha;
        return sharedTweener[key];
    }

    public static void startGroup(string key, int groupLength, float duration)
    {
        // A missing or destroyed group object is created again before counting starts.
        if (!sharedGroup.ContainsKey(key) || sharedGroup[key]== null)
        {
            GameObject target = new GameObject("shared group " + key);
            TweenAlphaTogether group = target.AddComponent<TweenAlphaTogether>();
            sharedGroup[key] = group;
        }
        // Starting an existing key restarts its fade and resets its index to 0.
        sharedGroup[key].startCounting(groupLength, duration);
    }

    public static void stopGroup(string key)
    {
        if (sharedGroup.ContainsKey(key) && sharedGroup[key] != null)
        {
            sharedGroup[key].stopCounting();
        }
    }

    public static void addToGroup(string key, ITweenGroup group)
    {
        if (sharedGroup.ContainsKey(key) && sharedGroup[key] != null)
        {
            sharedGroup[key].addGroup(group);
        }
    }

    public static void removeFromGroup(string key, ITweenGroup group)
    {
        if (sharedGroup.ContainsKey(key) && sharedGroup[key] != null)
        {
            sharedGroup[key].removeGroup(group);
        }
    }

    public void startCounting(int length, float duration)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget == null)
        {
            widget = gameObject.AddComponent<UIWidget>();
            widget.width = 2;
            widget.height = 2;
            transform.localPosition = new Vector3(10000, 10000);
        }
        tweenAlpha = DCTweenAlpha.Begin(gameObject, duration, 1.0f);
        // The curve maps progress to alpha, so the fade peaks within the cycle rather than at its
        // end.
        tweenAlpha.from = 0f;
        tweenAlpha.style = UITweener.Style.Once;
        tweenAlpha.animationCurve = groupAnimationCurve;
        groupLength = length;
        currentIndex = 0;
        // next runs each time a cycle finishes; because the style is Once, next has to start the
        // following cycle itself.
        tweenAlpha.AddOnFinished(next);
    }

    public void stopCounting()
    {
        if (tweenAlpha != null)
        {
            tweenAlpha.enabled = false;
            groups.Clear();
        }
        EventDelegate.Remove(tweenAlpha.onFinished, next);
    }

    public void addGroup(ITweenGroup group)
    {
        // Members that are already registered are ignored, so each is driven once.
        if (groups.Contains(group))
        {
            return;
        }
        GameObject o = group.targetGameObject();
        TweenAlpha tweenAlpha = DCTweenAlpha.Begin(o, this.tweenAlpha.duration, 1.0f);
        tweenAlpha.style = UITweener.Style.Once;
        tweenAlpha.from = 0f;
        tweenAlpha.animationCurve = groupAnimationCurve;
        // A new member takes the group's duration and its current progress, so it joins mid-cycle
        // in step and receives the current index at once.
        tweenAlpha.tweenFactor = this.tweenAlpha.tweenFactor;
        group.onIndexChanged(currentIndex);
        groups.Add(group);
    }

    public void removeGroup(ITweenGroup group)
    {
        GameObject o = group.targetGameObject();
        TweenAlpha tweenAlpha = o.GetComponent<TweenAlpha>();
        if (tweenAlpha != null)
        {
            // Only the member's tween is disabled, so its alpha stays wherever it was.
            tweenAlpha.enabled = false;
        }
        groups.Remove(group);
    }

    void next()
    {
        // The index cycles; with groupLength 3 it goes 0, 1, 2, 0, so groupLength must be
        // positive.
        currentIndex = (currentIndex + 1) % groupLength;
        // The driver restarts with its previous duration, so the cycle length stays the one given
        // to startCounting.
        tweenAlpha = DCTweenAlpha.Begin(gameObject, tweenAlpha.duration, 1.0f);
        tweenAlpha.from = 0f;
        tweenAlpha.animationCurve = groupAnimationCurve;
        for (int i = 0; i < groups.Count; i++)
        {
            if (groups[i] != null)
            {
                GameObject o = groups[i].targetGameObject();
                groups[i].onIndexChanged(currentIndex);
                // Alpha is zeroed before the tween restarts, so the member begins the new cycle
                // blank.
                o.GetComponent<UIWidget>().alpha = 0.0f;
                // This local shadows the field; this.tweenAlpha is still the group's driver.
                TweenAlpha tweenAlpha = DCTweenAlpha.Begin(o, this.tweenAlpha.duration, 1.0f);
                tweenAlpha.from = 0f;
                tweenAlpha.animationCurve = groupAnimationCurve;
                // Copying the driver's progress right after both restart keeps every member in
                // lockstep.
                tweenAlpha.tweenFactor = this.tweenAlpha.tweenFactor;
            }
        }
    }
}
