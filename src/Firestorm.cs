/*
 * Spawns copies of fireballPrefab that each loop along their own named iTween path, and shakes the
 * given object while they fly. The effect finishes once every fireball has completed its path
 * repeatTimes times. iTween calls onfireballComplete on this object after each pass. That handler
 * counts passes per fireball, destroys a fireball at repeatTimes, and sets isDone when all are
 * gone. The coroutine polls isDone each frame, then waits half a second more, and startEffect
 * returns it so callers can wait.
 */
using UnityEngine;
using System.Collections;

public class Firestorm : DCBase
{
    public GameObject fireballPrefab;
    public Vector3 displayLocalPosition;
    public int fireballNum;
    public int repeatTimes;
    public string pathPrefix = "firestorm_";

    private GameObject[] fireballs;
    private GameObject _shackObject;
    private int[] completeCounter;
    private int completeNum;
    private bool isDone;

    public Coroutine startEffect(Transform fireballParent, GameObject shackObject)
    {
        _shackObject = shackObject;
        transform.localPosition = displayLocalPosition;
        return StartCoroutine(_startEffect(fireballParent));
    }

    private IEnumerator _startEffect(Transform fireballParent)
    {
        isDone = false;
        completeNum = 0;
        Hashtable args = new Hashtable();

        fireballs = new GameObject[fireballNum];
        completeCounter = new int[fireballNum];

        for (int i = 0; i < fireballNum; i++)
        {
            completeCounter[i] = 0;
            fireballs[i] = Instantiate(fireballPrefab) as GameObject;
            fireballs[i].transform.parent = fireballParent;
            fireballs[i].transform.localScale = Vector3.one;
            fireballs[i].transform.localPosition = transform.localPosition;

            // Paths are found by name, pathPrefix followed by the index, for example firestorm_0
            // and firestorm_1, so a path must exist for every index below fireballNum.
            args["path"] = iTweenPath.GetPath(string.Format(pathPrefix + "{0}", i));
            // Random lengths and start delays keep the fireballs from moving in unison.
            args["time"] = Random.Range(1f, 1.3f);
            args["delay"] = Random.Range(0f, 0.7f);
            args["easetype"] = iTween.EaseType.easeOutSine;
            args["looptype"] = iTween.LoopType.loop;
            args["oncompletetarget"] = gameObject;
            args["oncomplete"] = "onfireballComplete";
            // Passing the fireball itself lets the handler find which counter to raise.
            args["oncompleteparams"] = fireballs[i];
            iTween.MoveTo(fireballs[i], args);
        }

        Hashtable cameraArg = new Hashtable();
        cameraArg["amount"] = new Vector3(-0.02f, -0.02f);
        // The shake lasts 1.8 s per repeat; with repeatTimes 3, for example, it lasts 5.4 s.
        cameraArg["time"] = 1.8f*repeatTimes;
        yield return new WaitForSeconds(0.7f);
        iTween.ShakePosition(_shackObject, cameraArg);

        // This is integer seconds: with repeatTimes 3 it waits 2 s, and with repeatTimes 1 it
        // waits 0 s before polling begins.
        yield return new WaitForSeconds(1*(repeatTimes-1));
        do
        {
            yield return null;
        } while (!isDone);

        yield return new WaitForSeconds(0.5f);
    }

    private void onfireballComplete(Object fireball)
    {
        GameObject current = fireball as GameObject;
        // IndexOf matches by reference against the spawned array.
        int index = System.Array.IndexOf(fireballs, current);
        completeCounter[index]++;
        // A fireball is stopped and destroyed at its threshold, so it adds to completeNum only
        // once.
        if (completeCounter[index] >= repeatTimes)
        {
            completeNum++;
            iTween.Stop(current);
            Destroy(current);
        }

        if (completeNum == fireballs.Length)
        {
            isDone = true;
        }
    }

}
