/*
 * Mutable data holder for a name, a set of 2D points and a completion flag.
 */
using UnityEngine;

public class PokeGameData
{
    public string pokeName;
    /// <summary>
    /// No array is created here, so this stays null until assigned.
    /// </summary>
    public Vector2[] points;
    public bool finished;
}
