/*
 * Spins this object every frame, and stop removes the component. It turns about Z at force degrees
 * per second, or by force3 degrees per second on each axis when force3 is non-zero.
 */
using UnityEngine;

public class RotateForever : DCBase {
    public float force = -50f;
    public Vector3 force3;
    protected Transform mTransform;

    void Start ()
    {
        mTransform = this.transform;
    }
    
    public void stop()
    {
        Destroy(this);
    }

    void Update ()
    {
        // Any non-zero component in force3 makes force unused.
        if(force3 == Vector3.zero)
        {
            mTransform.Rotate(0, 0, Time.deltaTime * force);
        }
        else
        {
            mTransform.Rotate(force3*Time.deltaTime);
        }
    }
}
