/*
 * Steers the target's rotation and copies its Z angle into a particle's start rotation every
 * frame. In rotate mode the target faces its direction of travel. In look-at mode it turns
 * smoothly toward a stored point. Hold turns both modes off and starts a long looping shake.
 * Enabling this component stops any iTween on the target.
 */
using UnityEngine;
using System.Collections;

public class Sword : DCBase
{
    public bool rotateObject;
    public bool lookAtObject;
    public GameObject target;
    public ParticleSystem particle;
    
    private Transform mTransform;
    private Vector3 lastPosition;
    private float rotateSpeed = 4;

    private Vector3 lookAtPosition;
    
    void Start()
    {
        // mTransform is cached from target, so target must be set before Start.
        if(mTransform == null)
        {
            mTransform = target.transform;
        }
        if(rotateObject)
        {
            lastPosition = mTransform.localPosition;
        }
    }
    
    void OnEnable()
    {
        iTween.Stop(target);
    }

    void Update()
    {
        if(rotateObject)
        {
            Vector3 currentPosition = mTransform.localPosition;
            // The heading updates only after more than one local unit of movement. For example, a
            // move from (0,0) to (2,2) gives atan2(2,2), which is 45 degrees.
            if(Vector3.Distance(currentPosition, lastPosition) > 1)
            {
                float angle = Mathf.Atan2(currentPosition.y - lastPosition.y, currentPosition.x - lastPosition.x);
                mTransform.localRotation = Quaternion.Euler(0,0,angle*Mathf.Rad2Deg);
                lastPosition = currentPosition;
            }
        }
        else if(lookAtObject)
        {
            Vector3 dir = lookAtPosition - mTransform.localPosition;
            // Turning the direction 90 degrees before LookRotation, which aligns the up axis with
            // it, points the local X axis at the target; rotate mode aligns that same axis with
            // travel.
            dir = Quaternion.Euler(0,0,90)*dir;
            
            float mag = dir.magnitude;
            // At the stored point the direction has no meaningful length, so the rotation is left
            // unchanged.
            if(mag > 0.001f)
            {
                Quaternion rot = Quaternion.LookRotation(Vector3.forward, dir);
                // The factor is clamped to 1. At 4 per second and 60 fps, each frame covers about
                // 0.067 of the remaining angle.
                mTransform.rotation = Quaternion.Slerp(mTransform.rotation, rot, Mathf.Clamp01(rotateSpeed * Time.deltaTime));
            }
        }
        // The particle's start rotation is in radians and negated, so it follows the target's
        // visual Z angle.
        particle.startRotation = -1*mTransform.localEulerAngles.z*Mathf.Deg2Rad;
    }

    /// <summary>
    /// targetPosition is compared with the target's local position, so it must be in the space of
    /// the target's parent.
    /// </summary>
    public void LookAt(Vector3 targetPosition)
    {
        rotateObject = false;
        lookAtObject = true;
        lookAtPosition = targetPosition;
    }
    
    public void Hold()
    {
        rotateObject = false;
        lookAtObject = false;

        // The shake is 0.015 per axis for 60 s, looping, on real time because ignoretimescale is
        // true.
        Hashtable arg = new Hashtable();
        arg.Add("amount", new Vector3(0.015f, 0.015f));
        arg.Add("time", 60f);
        arg.Add("looptype", "loop");
        arg.Add("ignoretimescale", true);
        iTween.ShakePosition(target, arg);
    }

    public void SetColor(Color color)
    {
        // This colours the target's own ParticleSystem, which may be a different one from the
        // particle field.
        ParticleSystem particle = target.GetComponent<ParticleSystem>();
        particle.startColor = color;
    }
}
