/*
 * Plays a four-word banner. Each word fades in while shrinking from double size at its active
 * spot, and the screen shakes after each word; then all words slide to their exit spots while
 * fading out, and the whole object hides itself. OnEnable resets the words so the sequence can
 * replay, and performAnimation returns the coroutine so callers can yield on it. words,
 * activePosition and inactivePosition are parallel arrays matched by index, and the sequence uses
 * words[0] to words[3].
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DungeonUltKeelung : DCBase
{
    public GameObject[] words;

    public GameObject[] activePosition;

    public GameObject[] inactivePosition;

    /// <summary>
    /// Each word starts hidden, transparent, at twice its size and at its active spot, so
    /// showWord's tweens toward alpha 1 and scale 1 begin from there.
    /// </summary>
    void OnEnable()
    {
        for (int index = 0; index < words.Length; index++)
        {
            UIWidget sprite = words[index].GetComponent<UIWidget>();
            sprite.alpha = 0;
            words[index].transform.localScale = Vector3.one*2;
            words[index].transform.localPosition = activePosition[index].transform.localPosition;
            NGUITools.SetActiveSelf(words[index], false);
        }
    }

    public Coroutine performAnimation(bool playSound)
    {
        return StartCoroutine(_perform(playSound));
    }

    private IEnumerator _perform(bool playSound)
    {
        float duration = 0.5f;
        WaitForSeconds delay1, delay2, delay3, delay4;
        // With sound, every wait is multiplied by the time scale, so it lasts the same real time
        // at any speed. At timeScale 2, for example, a 0.4 s scaled wait passes in 0.2 s.
        if (playSound)
        {
            AudioClip sound = ResourceLoader.instance.getAudioClip("party card");
            NGUITools.PlaySound(sound);
            // The tweens also run on scaled time, so a duration of 0.2 times timeScale keeps each
            // word's fade at 0.2 real seconds.
            duration = 0.2f*Time.timeScale;
            delay1 = new WaitForSeconds(0.3f*Time.timeScale);
            delay2 = new WaitForSeconds(0.3f*Time.timeScale);
            delay3 = new WaitForSeconds(0.13f*Time.timeScale);
            delay4 = new WaitForSeconds(0.3f*Time.timeScale);
            yield return new WaitForSeconds(0.35f*Time.timeScale);
        }
        else
        {
            // Without sound, the pauses are plain scaled seconds, so a faster time scale shortens
            // them.
            delay1 = delay2 = delay3 = delay4 = new WaitForSeconds(0.3f);
        }

        // One WaitForSeconds instance is reused after each word, so each pause matches that word's
        // tween length.
        WaitForSeconds wait = new WaitForSeconds(duration);
        Vector3 amount = new Vector3(-0.05f, -0.05f);

        showWord(words[0], duration);
        yield return wait;
        // The shake runs as its own coroutine, so the sequence moves on without waiting for it to
        // end.
        StartCoroutine(GamePlayManager.instance.uiController.shakeScreen(0.4f, amount));
        yield return delay1;

        showWord(words[1], duration);
        yield return wait;
        StartCoroutine(GamePlayManager.instance.uiController.shakeScreen(0.4f, amount));
        yield return delay2;

        showWord(words[2], duration);
        yield return wait;
        StartCoroutine(GamePlayManager.instance.uiController.shakeScreen(0.4f, amount));
        yield return delay3;

        showWord(words[3], duration);
        yield return wait;
        StartCoroutine(GamePlayManager.instance.uiController.shakeScreen(0.4f, amount));
        yield return delay4;
        // This hold is not multiplied by timeScale, even on the sound path.
        yield return new WaitForSeconds(0.7f);

        float leaveDuration = 0.5f;

        // Every word leaves at the same moment, each toward the exit spot with its own index.
        for (int i = 0; i < words.Length; i++)
        {
            moveWord(words[i], inactivePosition[i], leaveDuration);
        }
        yield return new WaitForSeconds(leaveDuration);
        // Hiding this object ends the effect; enabling it again runs OnEnable's reset before the
        // next play.
        NGUITools.SetActiveSelf(gameObject, false);
    }

    private void showWord(GameObject o, float duration)
    {
        NGUITools.SetActiveSelf(o, true);
        TweenAlpha ta = DCTweenAlpha.Begin(o, duration, 1f);
        ta.method = UITweener.Method.EaseIn;

        TweenScale ts = DCTweenScale.Begin(o, duration, Vector3.one);
        ts.method = UITweener.Method.EaseIn;
    }

    /// <summary>
    /// The word moves to the target's local position, so both objects need the same parent space
    /// for the move to land on it.
    /// </summary>
    private void moveWord(GameObject o, GameObject to, float duration)
    {
        TweenPosition tp = DCTweenPosition.Begin(o, duration, to.transform.localPosition);
        tp.method = UITweener.Method.EaseOut;

        TweenAlpha ta = DCTweenAlpha.Begin(o, duration, 0);
        ta.method = UITweener.Method.EaseOut;
    }
}
