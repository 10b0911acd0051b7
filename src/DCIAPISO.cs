/*
 * Derives from DCBase and adds no members of its own.
 */
using UnityEngine;

public class DCIAPISO : DCBase
{
}
