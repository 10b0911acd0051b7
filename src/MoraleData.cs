/*
 * Holds a target camp, hit amount, sprite style and origin point; JSON-convertible.
 */
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// Morale data.
/// </summary>
public class MoraleData : JsonData<MoraleData>
{
	public DCPlayer.Camp targetCamp;
	public float hitHp;
	public string spriteStyle;
	public Vector3 fromPoint;
}
