using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Strikes through a line: every enemy within range cells ("range" param, 2 by default) in one
/// direction, left, right, up or down, chosen at random among the directions that hold one.
/// </summary>
public class PenetrationAttack : CombatComponent
{
	protected override int defaultRange()
	{
		return 2;
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_penetration_attack_title").Replace("{num}", range.ToString());
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_penetration_attack_desc").Replace("{num}", range.ToString());
	}

	public override List<Vector3> getActionArea(Vector3 fromPoint)
	{
		return getActionArea(fromPoint, range);
	}

	public static List<Vector3> getActionArea(Vector3 fromPoint, int range)
	{
		return area(fromPoint, range, crossSteps, false);
	}

	/// <summary>
	/// Every target in the line of one target picked at random.
	/// </summary>
	public override List<Chessman> getCombatTargetList(List<Chessman> targetList)
	{
		if (targetList == null || targetList.Count == 0)
		{
			return targetList;
		}
		return lineThrough(targetList[Random.Range(0, targetList.Count)]);
	}

	/// <summary>
	/// Every target in the line of the attacker, when it stands in the action area.
	/// </summary>
	public override List<Chessman> getCounterTargetList(Chessman attacker)
	{
		if (!getTargetList(null).Contains(attacker))
		{
			return new List<Chessman>();
		}
		return lineThrough(attacker);
	}

	List<Chessman> lineThrough(Chessman target)
	{
		Vector3 offset = target.point - _chessman.point;
		Vector3 step = new Vector3(Mathf.Clamp(offset.x, -1, 1), Mathf.Clamp(offset.y, -1, 1));
		return targetsIn(area(_chessman.point, range, new Vector3[] { step }, false));
	}
}
