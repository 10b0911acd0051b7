/*
 * Moves a chessman to a reachable point from which its attack area covers at least one opposing
 * chessman. getGoodPositions filters the current action's valid points by projecting the attack
 * area from each of them. getGoodPosition then picks one survivor at random. checkCurrentChessman
 * and playChessman each run this search independently.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoodPositionToCombatStrategy : FooStrategy
{
	public GoodPositionToCombatStrategy()
	{
	}

	public override bool checkCurrentChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		if (base.checkCurrentChessman(gm, player, targetChessman) == true)
		{
			Vector3 targetPoint;
			// The point found here is discarded. playChessman searches again with a fresh random
			// action and point, so the point it plays can differ from the one that made this check
			// pass.
			return getGoodPosition(gm, player, targetChessman, out targetPoint);
		}
		return false;
	}

	public override IEnumerator playChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		Vector3 targetPoint;
		if (getGoodPosition(gm, player, targetChessman, out targetPoint) == true)
        {
			IChessmanAction action = getAction(targetChessman);
			if (action != null)
			{
				// Waits until the action's own coroutine has finished before this strategy's
				// coroutine continues.
				yield return gm.StartCoroutine(action.onConfirmPoint(targetPoint));
			}
		}
		yield return null;
	}

	protected bool getGoodPosition(GamePlayManager gm, DCPlayer player, Chessman targetChessman, out Vector3 targetPoint)
	{
		targetPoint = Vector3.zero;
		List<Vector3> validPointList = getGoodPositions(gm, player, targetChessman);
		if (validPointList != null && validPointList.Count > 0)
		{
			// Any surviving point is equally likely to be chosen.
			targetPoint = validPointList[UnityEngine.Random.Range(0, validPointList.Count)];
			return true;
		}
		else
		{
			return false;
		}
	}

	protected virtual List<Vector3> getGoodPositions(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		int range;
		// The combat type and its range are chosen at random, separately from the random action
		// chosen next.
		System.Func<Vector3, int, List<Vector3>> getActionAreaFunc = this.getActionAreaFunc(targetChessman, out range);

		//可行动的位置
		IChessmanAction action = getAction(targetChessman);
		if (action == null)
		{
			return null;
		}

		List<Vector3> validPointList = action.getValidPoints();
		if (validPointList == null || validPointList.Count == 0)
		{
			return null;
		}

		//敌人的位置
		List<Chessman> oppoentChessmanList = gm.bf.unitController.getChessmanList(player.againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if (oppoentChessmanList == null || oppoentChessmanList.Count == 0)
		{
			return null;
		}

		// Each reachable point is kept only if the attack area, computed from that point with that
		// range, contains some opponent's point. For example, with a one-cell melee area at (2,2)
		// and an opponent at (2,3), the point stays; if no opponent is in the area, it is removed.
		for (int i = validPointList.Count - 1; i >= 0; i--)
		{
			List<Vector3> candidatePointList = getActionAreaFunc(validPointList[i], range);

			bool find = false;
			for (int j = 0; j < oppoentChessmanList.Count; ++j)
			{
				if (candidatePointList.Contains(oppoentChessmanList[j].point))
				{
					find = true;
					break;
				}
			}

			if (find == false)
			{
				validPointList.RemoveAt(i);
			}
		}
		return validPointList;
	}
}
