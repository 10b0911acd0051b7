/*
 * Moves a chessman to the reachable point that has the most nearby units of the configured kind,
 * if that count reaches threshold. getMostUnitPosition counts the neighbours of every valid point,
 * records the largest count, drops every point below it and picks randomly among the ties.
 * checkCurrentChessman and playChessman each run this with their own random action.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PositionNearMostUnitStrategy : FooStrategy
{
	/// <summary>
	/// Without a "camp" key this stays at the enum's default value.
	/// </summary>
	protected DCPlayer.Camp targetCamp;
	/// <summary>
	/// The minimum neighbour count the best point must reach; the default is 1.
	/// </summary>
	protected int threshold = 1;

	public PositionNearMostUnitStrategy()
	{
	}

	public override void init(string[] chesspieces, Dictionary<string, string> param, float skipRate)
	{
		base.init(chesspieces, param, skipRate);

		if (param != null)
		{
			if (param.ContainsKey("camp"))
			{
				this.targetCamp = (DCPlayer.Camp) Enum.Parse(typeof(DCPlayer.Camp), param["camp"]);
			}

			if (param.ContainsKey("threshold"))
			{
				threshold = Int32.Parse(param["threshold"]);
			}
		}
	}

	public override bool checkCurrentChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		if (base.checkCurrentChessman(gm, player, targetChessman) == true)
		{
			Vector3 targetPoint;
			IChessmanAction action = getAction(targetChessman);
			return getMostUnitPosition(gm, player, targetChessman, action, out targetPoint);
		}
		return false;
	}

	public override IEnumerator playChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		IChessmanAction action = getAction(targetChessman);
		Vector3 targetPoint;

		if (getMostUnitPosition(gm, player, targetChessman, action, out targetPoint) == true)
		{
			yield return gm.StartCoroutine(action.onConfirmPoint(targetPoint));
		}
		else
		{
			yield return null;
		}

	}

	private bool getMostUnitPosition(GamePlayManager gm, DCPlayer player, Chessman targetChessman, IChessmanAction action, out Vector3 targetPoint)
	{
		targetPoint = Vector3.zero;

		if (targetChessman == null || action == null)
		{
			return false;
		}

		List<Vector3> validPointList = action.getValidPoints();
		if (validPointList == null || validPointList.Count == 0)
		{
			return false;
		}

		// Holds one count per valid point, in the same order, so the indexes of the two lists line
		// up in the removal loop below.
		List<int> resultUnitCountList = new List<int>(validPointList.Count);

		List<Chessman> chessmen = null;
		int maxUnitCount = 0;
		for (int i = 0; i < validPointList.Count; i++)
		{
			// Dungeon counts allies and Hero counts enemies, both from the Dungeon side. Any other
			// camp, such as All, counts every nearby chessman.
			if (this.targetCamp == DCPlayer.Camp.Dungeon)
			{
				chessmen = gm.bf.unitController.getNearAllies(DCPlayer.Camp.Dungeon, validPointList[i], UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
			}
			else if (this.targetCamp == DCPlayer.Camp.Hero)
			{
				chessmen = gm.bf.unitController.getNearEnemies(DCPlayer.Camp.Dungeon, validPointList[i], UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
			}
			else
			{
				chessmen = gm.bf.unitController.getNearChessman(validPointList[i], UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
			}

			if (chessmen == null)
			{
				resultUnitCountList.Add(0);
			}
			else
			{
				resultUnitCountList.Add(chessmen.Count);

				if (chessmen.Count > maxUnitCount)
				{
					maxUnitCount = chessmen.Count;
				}
			}
		}

		// For example, counts [2,0,3,3] give a maximum of 3. With threshold 1 the search goes on;
		// if every count were 0, the maximum would be 0 and the search would stop here.
		if (maxUnitCount < threshold)
		{
			return false;
		}

		// Only points that tie the maximum survive: [2,0,3,3] leaves the last two points. Both
		// lists are trimmed together so their indexes stay aligned.
		for (int i = validPointList.Count - 1; i >= 0; i--)
		{
			if (resultUnitCountList[i] < maxUnitCount)
			{
				validPointList.RemoveAt(i);
				resultUnitCountList.RemoveAt(i);
			}
		}

		if (validPointList.Count > 0)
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
