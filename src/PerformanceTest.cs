/*
 * A DCBase component holding a prefab array, with an empty Start and two warning loggers whose
 * calls are compiled in only when DC_DEBUG or SERVER_DEBUG is defined.
 */
using UnityEngine;
using System.Diagnostics;

public class PerformanceTest : DCBase
{
    public GameObject[] prefabs;


    void Start()
    {
    }

    [Conditional("DC_DEBUG")]
    void testDebug()
    {
        UnityEngine.Debug.LogWarning("TEST");
    }

    [Conditional("SERVER_DEBUG")]
    void testServerDebug()
    {
        UnityEngine.Debug.LogWarning("Server debug");
    }
}
