/*
 * Works like GoodPositionToCombatStrategy, except that only opponents carrying at least one of the
 * configured addon types count as targets. init reads the "capabilities" list. getGoodPositions
 * first removes every opponent without a matching addon, then keeps the reachable points whose
 * attack area covers a remaining opponent.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GoodPositionToCombatWithCapabilityStrategy : GoodPositionToCombatStrategy
{
	/// <summary>
	/// Addon class names from the "capabilities" parameter. They are split on commas with empty
	/// entries dropped, so "A,,B" gives two names.
	/// </summary>
	private string[] capabilities;

	public GoodPositionToCombatWithCapabilityStrategy()
	{
	}

	public override void init(string[] chesspieces, Dictionary<string, string> param, float skipRate)
	{
		base.init(chesspieces, param, skipRate);
		if (param != null && param.ContainsKey("capabilities"))
		{
			capabilities = param["capabilities"].Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
		}
	}

	protected override List<Vector3> getGoodPositions(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		int range;
		System.Func<Vector3, int, List<Vector3>> getActionAreaFunc = this.getActionAreaFunc(targetChessman, out range);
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

		List<Chessman> oppoentChessmanList = gm.bf.unitController.getChessmanList(player.againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if (oppoentChessmanList == null || oppoentChessmanList.Count == 0)
		{
			return null;
		}

		// count tallies the capabilities this opponent lacks. The opponent is removed when it
		// lacks all of them. For example, with capabilities [A,B] and addons [B], count is 1 of 2
		// and the opponent stays; with addons [C], count is 2 and it is removed.
		for (int i = oppoentChessmanList.Count - 1; i >= 0; --i)
		{
			List<IAddon> addons = oppoentChessmanList[i].getAllAddons();
			var addonNames = addons.ConvertAll(iAddonToString);
			
			if (addonNames == null || addonNames.Count == 0)
			{
				oppoentChessmanList.RemoveAt(i);
			}
			else
			{
				int count = 0;
				for (int j = 0; j < capabilities.Length; ++j)
				{
					if (addonNames.Contains(capabilities[j]) == false)
					{
						count ++;
					}
				}

				if (count == capabilities.Length)
				{
					oppoentChessmanList.RemoveAt(i);
				}
			}
		}

		// Same area test as the parent, now against only the filtered opponents; if none are left,
		// every point is removed.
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

	/// <summary>
	/// Addons are compared by their runtime class name.
	/// </summary>
	private string iAddonToString(IAddon addonName)
	{
		return addonName.GetType().Name;
	}
}
