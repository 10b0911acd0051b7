using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Strikes one enemy, chosen at random, in the cells beside the unit: left, right, above and
/// below.
/// </summary>
public class CrossOne : CombatComponent
{
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_cross_one_title");
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_cross_one_desc");
	}

	public override List<Vector3> getActionArea(Vector3 fromPoint)
	{
		return getActionArea(fromPoint, range);
	}

	public static List<Vector3> getActionArea(Vector3 fromPoint, int range)
	{
		return area(fromPoint, range, crossSteps, false);
	}
}
