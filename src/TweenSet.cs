/*
 * Collects UITweeners and raises onFinished once every added tween has finished, then stops them
 * all. Each added tween is set to scaled time, and its finish callbacks are replaced with the
 * counter. Instances are ScriptableObjects made through create, not components.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TweenSet : DCScriptBase
{
    public delegate void Callback();

    public event Callback onFinished;

    private int finishedCount;

    private List<UITweener> _list = new List<UITweener>(4);

    public static TweenSet create()
    {
        return ScriptableObject.CreateInstance<TweenSet>();
    }

    public void stop()
    {
        for (int i = 0; i < _list.Count; i++)
        {
            if (_list[i] != null)
            {
                UITweener tw = _list[i];
                if (tw.onFinished != null)
                {
                    for (int j = 0; j < tw.onFinished.Count; j++)
                    {
                        tw.RemoveOnFinished(tw.onFinished[j]);
                    }
                }
                tw.enabled = false;
            }
        }
        onFinished = null;
    }

    public void addTween(UITweener tween)
    {
        tween.ignoreTimeScale = false;
        // SetOnFinished replaces any finish callbacks the tween already had, so only the counter
        // sees its finish.
        tween.SetOnFinished(checkAllFinish);
        _list.Add(tween);
    }

    void checkAllFinish()
    {
        finishedCount++;
        // With three tweens, for example, the event fires on the third finish; finishedCount is
        // never reset here.
        if (finishedCount == _list.Count)
        {
            if (onFinished != null)
            {
                onFinished();
            }
            // Stopping after the callback also clears onFinished, so any listeners the callback
            // added are dropped.
            stop();
        }
    }

    void OnDestroy()
    {
        stop();
        _list.Clear();
        _list = null;
        onFinished = null;
    }
}
