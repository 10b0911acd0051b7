/*
 * Chooses one target point from valid points, reporting success through its boolean return value.
 */
using UnityEngine;
using System.Collections.Generic;

public interface ITargeting
{
	bool getTargetPoint(GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints,
		Dictionary<string, string> param, out Vector3 targetPoint);
}
