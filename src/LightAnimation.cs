/*
 * Activates this object and every light sprite, lifts each light to depth 95, and sends each light
 * along its matching iTweenPath in an endless linear loop. lights, paths and param are parallel
 * arrays read by the same index, so paths and param need at least as many entries as lights.
 */
using UnityEngine;
using System.Collections;
using System;

public class LightAnimation : DCBase
{
    public UISprite[] lights;
    public iTweenPath[] paths;
    public iTweenParam[] param;
	
	public void startAnimation()
	{
        NGUITools.SetActiveSelf(gameObject, true);
        // Depth is set before the sprites are shown, so they appear at 95 from their first frame.
        setupDepth();
        enableSprites();
	}

    void enableSprites()
    {
        for (int i = 0; i < lights.Length; i++)
        {
            NGUITools.SetActiveSelf(lights[i].gameObject, true);
            iTween.MoveTo(lights[i].gameObject, getParam(i));
        }
    }

    private Hashtable getParam(int index) {
        Hashtable args = new Hashtable();
        // The path's node list is copied into the array form that iTween's path argument takes.
        args["path"] = paths[index].nodes.ToArray();
        args["looptype"] = iTween.LoopType.loop;
        args["easetype"] = iTween.EaseType.linear;
        args["time"] = param[index].time;
        args["delay"] = param[index].delay;
        return args;
    }

	private void setupDepth()
	{
        for (int i = 0; i < lights.Length; i++)
        {
            lights[i].depth = 95;
        }
	}

    /// <summary>
    /// Per-light timing set in the inspector: seconds for one pass along the path, and seconds
    /// before the first pass starts.
    /// </summary>
    [Serializable]
    public class iTweenParam
    {
        public float time;
        public float delay;
    }
}
