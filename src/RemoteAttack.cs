using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Ranged: shoots its effect ("effect" param, "arrow" by default) at one enemy, chosen at random,
/// within range cells ("range" param, 2 by default), diagonals included.
/// </summary>
public class RemoteAttack : CombatComponent
{
	protected override int defaultRange()
	{
		return 2;
	}

	protected override string defaultEffect()
	{
		return "arrow";
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_remote_attack_title").Replace("{num}", range.ToString());
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_remote_attack_desc").Replace("{num}", range.ToString());
	}

	public override List<Vector3> getActionArea(Vector3 fromPoint)
	{
		return getActionArea(fromPoint, range);
	}

	public static List<Vector3> getActionArea(Vector3 fromPoint, int range)
	{
		return area(fromPoint, range, null, true);
	}

	/// <summary>
	/// The effect flies from the unit to the target at 960 units a second, then hits.
	/// </summary>
	protected override IEnumerator deliver(Chessman target)
	{
		GamePlayManager gm = GamePlayManager.instance;
		Vector3 fromPosition = gm.bf.pointToLocalPosition(_chessman.point);
		Vector3 toPosition = gm.bf.pointToLocalPosition(target.point);
		float duration = Vector3.Distance(fromPosition, toPosition) / 960f;
		GameObject effectObj = gm.resourcePool.getNextObject(effect);
		effectObj.placeIn(gm.bf.effectFolder, fromPosition);
		float rad = Mathf.Atan2(toPosition.y - fromPosition.y, toPosition.x - fromPosition.x);
		effectObj.transform.localRotation = Quaternion.Euler(0, 0, rad * Mathf.Rad2Deg);
		DCTweenPosition.Begin(effectObj, duration, toPosition);
		yield return new WaitForSeconds(duration);
		NGUITools.SetActiveSelf(effectObj, false);
		GameObject fx = gm.resourcePool.getNextObject("hit");
		fx.placeIn(gm.bf.effectFolder, toPosition);
	}
}
