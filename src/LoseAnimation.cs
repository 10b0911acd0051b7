using UnityEngine;
using System.Collections;

public class LoseAnimation : DCBase
{
    public LightAnimation lightGroup;
    public UISprite caption;
    public UISprite line;
    public UIWidget backing;

    public Coroutine startAnimation(System.Action toShowDialog)
    {
        setupDepth();
        return StartCoroutine(_startAnimation(toShowDialog));
    }

    IEnumerator _startAnimation(System.Action toShowDialog)
    {
        lightGroup.startAnimation();
        NGUITools.SetActiveSelf(caption.gameObject, true);
        yield return new WaitForSeconds(0.5f);
        NGUITools.SetActiveSelf(backing.gameObject, true);
        yield return new WaitForSeconds(0.2f);
        NGUITools.SetActiveSelf(line.gameObject, true);

        // The callback comes 3.0 s of scaled time after the start: 0.5 + 0.2 + 2.3.
        yield return new WaitForSeconds(2.3f);

        Destroy(backing.gameObject);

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
    }
}
