using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Narrows NearAllyStrategy to points that have at least one nearby Dungeon ally and no nearby
/// enemy. Both lookups are made from the Dungeon camp's side, whatever player is passed in.
/// </summary>
public class NearAllyWithoutEnemiesStrategy : NearAllyStrategy
{
	public NearAllyWithoutEnemiesStrategy()
	{
	}

	protected override bool getNearAllyPosition(GamePlayManager gm, DCPlayer player, Chessman targetChessman, IChessmanAction action, out Vector3 targetPoint)
	{
		targetPoint = Vector3.zero;

		if (action == null)
		{
			return false;
		}

		List<Vector3> validPointList = action.getValidPoints();
		if (validPointList != null && validPointList.Count > 0)
		{
			for (int i = validPointList.Count - 1; i >= 0; i--)
			{
                List<Chessman> nearChessmanList = gm.bf.unitController.getNearAllies(DCPlayer.Camp.Dungeon, validPointList[i], UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
				List<Chessman> enemies = gm.bf.unitController.getNearEnemies(DCPlayer.Camp.Dungeon, validPointList[i], UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
				// A point is dropped for having no ally or for having any enemy. A null enemy list
				// counts as having no enemies.
				if (nearChessmanList == null || nearChessmanList.Count <= 0 || (enemies != null && enemies.Count > 0))
				{
					validPointList.RemoveAt(i);
				}
			}
		}

		if (validPointList != null && validPointList.Count > 0)
		{
			targetPoint = validPointList[UnityEngine.Random.Range(0, validPointList.Count)];
			return true;
		}
		else
		{
			return false;
		}
	}
}
