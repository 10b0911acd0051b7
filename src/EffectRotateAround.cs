/*
 * Places a ring of pooled effect objects around this object and spins them about its world
 * position every frame. The spinning lasts until stopEffect stops their particles and removes this
 * component. startRotateEffect must run first, because it fills the list that both the rotation
 * coroutine and stopEffect read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EffectRotateAround : DCBase
{
    private List<GameObject> fxList;

    public void startRotateEffect(string fxName, int number, float radius, float speed)
    {
        GamePlayManager gm = GamePlayManager.instance;

        Vector3 localPosition = this.gameObject.transform.localPosition;
        Vector3 position = this.gameObject.transform.position;

        fxList = gm.resourcePool.getNextObject(fxName, number);

        // The circle is split evenly: with number 4 the slice is PI/2, so the offsets fall at 0,
        // 90, 180 and 270 degrees, at distance radius.
        float angleSlice = Mathf.PI * 2 / number;
        for (int i = 0; i < number; i++)
        {
            float angle = angleSlice * i;
            Vector3 offset = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            fxList[i].placeIn(gm.bf.effectFolder, localPosition + offset);
        }

        // The centre is this object's world position at this moment, so later moves of this object
        // do not move the orbit.
        StartCoroutine(startToRotate(gm, position, speed));
    }

    public void stopEffect()
    {
        for (int i = 0; i < fxList.Count; i++)
        {
            fxList[i].GetComponent<ParticleSystem>().Stop();
        }

        // Emptying the list also ends the rotation loop, which runs only while the list has
        // entries.
        fxList.Clear();
        Destroy(this);
    }

    IEnumerator startToRotate(GamePlayManager gm, Vector3 center, float speed)
    {
        while (fxList != null && fxList.Count > 0)
        {
            for (int i = 0; i < fxList.Count; i++)
            {
                // speed is in degrees per second, since it is multiplied by the frame time.
                fxList[i].transform.RotateAround(center, Vector3.back, speed*Time.deltaTime);
            }
            yield return null;
        }
    }
}
