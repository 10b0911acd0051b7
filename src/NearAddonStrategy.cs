/*
 * Moves a chessman to a reachable cell next to a living chessman of the configured camp that
 * carries one of the configured addon types. init reads "camp" and "addons". getGoodPosition
 * narrows first the camp's chessmen and then the action's valid points, and picks one remaining
 * point at random. checkCurrentChessman and playChessman each run this search with their own
 * randomly chosen action.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NearAddonStrategy : FooStrategy
{
	/// <summary>
	/// Defaults to All, so without a "camp" key chessmen of every camp are considered.
	/// </summary>
	private DCPlayer.Camp targetCamp = DCPlayer.Camp.All;
	private string[] addons;

	public NearAddonStrategy()
	{
	}

	public override void init(string[] chesspieces, Dictionary<string, string> param, float skipRate)
	{
		base.init(chesspieces, param, skipRate);

		if (param != null)
		{
			if (param.ContainsKey("camp"))
			{
				// Enum.Parse needs the text to match a DCPlayer.Camp member name.
				this.targetCamp = (DCPlayer.Camp) Enum.Parse(typeof(DCPlayer.Camp), param["camp"]);
			}

			if (param.ContainsKey("addons"))
			{
				// Plain split on ',' without dropping empty entries, so "A,,B" also yields an
				// empty name.
				this.addons = param["addons"].Split(',');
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

		// Without an "addons" parameter this strategy never finds a position.
		if (addons == null)
		{
			return false;
		}

		if (action == null)
		{
			return false;
		}

		List<Vector3> validPointList = action.getValidPoints();
		if (validPointList == null || validPointList.Count == 0)
		{
			return false;
		}

		List<Chessman> chessmanWithAddon = gm.bf.unitController.getChessmanList(targetCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		// The camp list is run through filterZeroHp before the addon test is applied.
		chessmanWithAddon = gm.bf.unitController.filterZeroHp(chessmanWithAddon);
		if (chessmanWithAddon == null)
		{
			return false;
		}

		// A chessman is kept if any of its addons has a class name found in addons; setting the
		// flag again on later matches changes nothing.
		for (int i = chessmanWithAddon.Count - 1; i >= 0; --i)
		{
			List<IAddon> allAddons = chessmanWithAddon[i].getAllAddons();
			bool containTargetAddons = false;
			for (int j = 0; j < allAddons.Count; ++j)
			{
				string name = allAddons[j].GetType().Name;
				if (Array.IndexOf(this.addons, name) >= 0)
				{
					containTargetAddons = true;
				}
			}

			if (containTargetAddons == false)
			{
				chessmanWithAddon.RemoveAt(i);
			}
		}

		//can the targetChessman walk to near the targetChessman?
		if (chessmanWithAddon.Count == 0)
		{
			return false;
		}

		// Backward walk so RemoveAt keeps the remaining indices valid; each point is kept only if
		// it is adjacent to some filtered chessman.
		for (int i = validPointList.Count - 1; i >= 0; i--)
		{
			if(this.nearCandidates(validPointList[i], chessmanWithAddon) == false)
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
			// The random pick here uses DCUtility.RandomRange rather than UnityEngine.Random.
			targetPoint = validPointList[DCUtility.RandomRange(0, validPointList.Count)];
			return true;
		}
	}

	private bool nearCandidates(Vector3 point, List<Chessman> candidates)
	{
		for (int i = 0; i < candidates.Count; i++)
		{
			Vector3 candidatePoint = candidates[i].point;
			// Adjacency covers the eight surrounding cells and the cell itself. From (3,4), a
			// chessman at (4,5) has dx 1 and dy 1 and counts as near; one at (5,4) has dx 2 and
			// does not.
			if (Mathf.Abs(point.x - candidatePoint.x) <= 1 && Mathf.Abs(point.y - candidatePoint.y) <= 1)
	        {
	            return true;
	        }
		}
		return false;
    }
}
