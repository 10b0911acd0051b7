/*
 * Narrows NearAllyStrategy to points where at least one nearby Dungeon ally is below full health.
 * Points with no nearby ally, or with only allies whose hp equals maxHp, are removed before one
 * point is picked at random.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class NearAllyWithMoreHurtStrategy : NearAllyStrategy
{
	public NearAllyWithMoreHurtStrategy()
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
				if (nearChessmanList == null || nearChessmanList.Count <= 0)
				{
					validPointList.RemoveAt(i);
				}
				else
				{
					// The point is dropped only when every neighbour is at full health. For
					// example, allies at 5/5 and 3/5 give healthyCount 1 of 2, so the point stays;
					// at 5/5 and 5/5 it is removed.
					int healthyCount = 0;
					for (int j = 0; j < nearChessmanList.Count; j++)
					{
						if (nearChessmanList[j].hp == nearChessmanList[j].maxHp)
						{
							healthyCount++;
						}
					}

					if (healthyCount == nearChessmanList.Count)
					{
						validPointList.RemoveAt(i);
					}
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
