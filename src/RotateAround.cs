/*
 * Orbits this object around a fixed world point every frame, at speed degrees per second about the
 * negative Z axis.
 */
using UnityEngine;

public class RotateAround : DCBase {
    public Vector3 worldCenter;
    public float speed = 120.0f;

    private Transform mTransform;

    void Start()
    {
        mTransform = transform;
    }

    void Update()
    {
        mTransform.RotateAround(worldCenter, Vector3.back, Time.deltaTime*speed);
    }
}
