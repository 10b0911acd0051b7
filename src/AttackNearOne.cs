using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Melee: strikes one enemy, chosen at random, among the eight cells around the unit. Its reach
/// is always one cell; a "range" param does not widen it.
/// </summary>
public class AttackNearOne : CombatComponent
{
	protected override void initParam(Dictionary<string, string> param)
	{
		base.initParam(param);
		range = 1;
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_attack_near_one_title");
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_attack_near_one_desc");
	}

	public override List<Vector3> getActionArea(Vector3 fromPoint)
	{
		return getActionArea(fromPoint, range);
	}

	/// <summary>
	/// Every cell within range steps, diagonals included.
	/// </summary>
	public static List<Vector3> getActionArea(Vector3 fromPoint, int range)
	{
		return area(fromPoint, range, null, true);
	}
}
