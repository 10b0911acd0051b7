/*
 * Moves a chessman to a reachable point that has at least one Dungeon-camp ally nearby.
 * getNearAllyPosition does the filtering and the random pick, and subclasses override it to add
 * their own tests. Both checkCurrentChessman and playChessman get their own random action and then
 * call it, so each call can end on a different point.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NearAllyStrategy : FooStrategy
{
	public NearAllyStrategy()
	{
	}

	public override bool checkCurrentChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		if (base.checkCurrentChessman(gm, player, targetChessman) == true)
		{
			Vector3 targetPoint;
			IChessmanAction action = getAction(targetChessman);
			// The out point is discarded here; only whether one exists matters.
			return getNearAllyPosition(gm, player, targetChessman, action, out targetPoint);
		}
		return false;
	}

	public override IEnumerator playChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		IChessmanAction action = getAction(targetChessman);
		Vector3 targetPoint;

		if (getNearAllyPosition(gm, player, targetChessman, action, out targetPoint) == true)
		{
			// action is not null here, because getNearAllyPosition returns false for a null
			// action.
			yield return gm.StartCoroutine(action.onConfirmPoint(targetPoint));
		}
		yield return null;
	}

	protected virtual bool getNearAllyPosition(GamePlayManager gm, DCPlayer player, Chessman targetChessman, IChessmanAction action, out Vector3 targetPoint)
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
				// Allies are always looked up for the Dungeon camp, whatever player is passed in.
				List<Chessman> nearChessmanList = gm.bf.unitController.getNearAllies(DCPlayer.Camp.Dungeon, validPointList[i], UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
				if (nearChessmanList == null || nearChessmanList.Count <= 0)
				{
					validPointList.RemoveAt(i);
				}
			}
		}

		if (validPointList != null && validPointList.Count > 0)
		{
			// With no point that has a neighbouring ally, the result is false and targetPoint
			// stays Vector3.zero.
			targetPoint = validPointList[UnityEngine.Random.Range(0, validPointList.Count)];
			return true;
		}
		else
		{
			return false;
		}
	}
}
