/*
 * Moves a chessman to a reachable point whose nearby living chessmen of the configured camp meet a
 * rarity bar. init reads "camp", "rarity" and "strict". getGoodPosition tests each valid point's
 * neighbours and picks one remaining point at random. checkCurrentChessman and playChessman each
 * repeat the search with their own random action.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NearRarityStrategy : FooStrategy
{
	private DCPlayer.Camp targetCamp = DCPlayer.Camp.All;
	/// <summary>
	/// The defaults are rarity 1, camp All and non-strict matching; "rarity" and "strict" are read
	/// with Int32.Parse and bool.Parse.
	/// </summary>
	private int targetRarity = 1;
	private bool strict = false;

	public NearRarityStrategy()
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

			if (param.ContainsKey("rarity"))
			{
				this.targetRarity = Int32.Parse(param["rarity"]);
			}

			if (param.ContainsKey("strict"))
			{
				this.strict = bool.Parse(param["strict"]);
			}
		}
	}

	public override bool checkCurrentChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		if (base.checkCurrentChessman(gm, player, targetChessman) == true)
		{
			Vector3 targetPoint;
			IChessmanAction action = getAction(targetChessman);
			return getGoodPosition(gm, targetChessman, action, out targetPoint);
		}
		return false;
	}

	public override IEnumerator playChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		IChessmanAction action = getAction(targetChessman);
		Vector3 targetPoint;

		if (getGoodPosition(gm, targetChessman, action, out targetPoint) == true)
		{
			yield return gm.StartCoroutine(action.onConfirmPoint(targetPoint));
		}
		else
		{
			yield return null;
		}
	}

	private bool getGoodPosition(GamePlayManager gm, Chessman targetChessman, IChessmanAction action, out Vector3 targetPoint)
	{
		targetPoint = Vector3.zero;

		if (action == null)
		{
			return false;
		}

		List<Vector3> validPointList = action.getValidPoints();
		if (validPointList == null || validPointList.Count == 0)
		{
			return false;
		}

		List<Chessman> chessmanWithItem = null;
		for (int i = validPointList.Count - 1; i >= 0; i--)
		{
			// Neighbours are looked up separately for each candidate point and run through
			// filterZeroHp.
			chessmanWithItem = gm.bf.unitController.getNearChessman(validPointList[i], this.targetCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
			chessmanWithItem = gm.bf.unitController.filterZeroHp(chessmanWithItem);

			bool contain = false;
			// Non-strict keeps a point if any neighbour reaches targetRarity. Strict keeps it only
			// if there is at least one neighbour and all of them reach it. For example, with
			// target 2 and rarities [3,1], non-strict keeps the point; strict sees the 1, clears
			// the flag and stops.
			for (int j = 0; j < chessmanWithItem.Count; ++j)
			{
				int rarity = chessmanWithItem[j].rarity;
				if (rarity >= targetRarity)
				{
					contain = true;
				}
				else if (strict == true)
				{
					contain = false;
					break;
				}				
			}

			//can the targetChessman walk to near the targetChessman?
			if (contain == false)
			{
				validPointList.RemoveAt(i);
			}  
		}

		if (validPointList.Count == 0)
		{
			return false;
		}
		else
		{
			// The random pick uses DCUtility.RandomRange, as NearAddonStrategy does.
			targetPoint = validPointList[DCUtility.RandomRange(0, validPointList.Count)];
			return true;
		}    
    }
}
