/*
 * Plays the win banner. It starts the lights and shows the caption, shows the backing 0.3 s later,
 * then the line and the first stars 0.2 s after that. After 2.3 s it destroys the backing and
 * first stars, shows the second star set, and calls the optional callback.
 */
using UnityEngine;
using System.Collections;

public class WinAnimation : DCBase
{
    public LightAnimation lightGroup;
    public UISprite caption;
    public UISprite line;
    public UISprite backing;
    public UISprite[] stars;
    public UISprite[] stars2;

    public Coroutine startAnimation(System.Action toShowDialog)
    {
        setupDepth();
        return StartCoroutine(_startAnimation(toShowDialog));
    }

    IEnumerator _startAnimation(System.Action toShowDialog)
    {
        lightGroup.startAnimation();
        NGUITools.SetActiveSelf(caption.gameObject, true);
        yield return new WaitForSeconds(0.3f);
        NGUITools.SetActiveSelf(backing.gameObject, true);
        yield return new WaitForSeconds(0.2f);
        NGUITools.SetActiveSelf(line.gameObject, true);
        for (int i = 0; i < stars.Length; i++)
        {
            NGUITools.SetActiveSelf(stars[i].gameObject, true);
        }

        // The callback comes 2.8 s of scaled time after the start: 0.3 + 0.2 + 2.3.
        yield return new WaitForSeconds(2.3f);
        Destroy(backing.gameObject);

        for (int i = 0; i < stars.Length; i++)
        {
            Destroy(stars[i].gameObject);
        }

        // The second stars stay visible after the banner ends.
        for (int i = 0; i < stars2.Length; i++)
        {
            NGUITools.SetActiveSelf(stars2[i].gameObject, true);
        }

        if (toShowDialog != null)
        {
            toShowDialog();
        }
    }

    void setupDepth()
    {
        backing.depth = 92;
        line.depth = 93;
        caption.depth = 96;
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].depth = 94;
        }
        for (int i = 0; i < stars2.Length; i++)
        {
            stars2[i].depth = 94;
        }
    }
}
