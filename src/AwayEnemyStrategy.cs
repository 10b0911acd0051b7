/*
 * Places a chessman at a random valid point of its action where getNearEnemies, queried for the
 * Dungeon camp, reports no unit. checkCurrentChessman and playChessman both run the same search,
 * so the action is confirmed only when such a point exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AwayEnemyStrategy : FooStrategy {
	
	public override bool checkCurrentChessman (GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		if(base.checkCurrentChessman(gm, player, targetChessman)) {
			Vector3 targetPoint;
			var action = getAction(targetChessman);
			return getSafePosition(gm, player, targetChessman, action, out targetPoint);
		}
		return false;
	}

	public override IEnumerator playChessman (GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		var action = getAction(targetChessman);

		Vector3 targetPoint;
		if(getSafePosition(gm, player, targetChessman, action, out targetPoint)) {
			yield return gm.StartCoroutine(action.onConfirmPoint(targetPoint));
		}
		yield return null;
	}

	/// <summary>
	/// Filters the list from getValidPoints in place, walking backward so RemoveAt does not skip
	/// the next entry; targetPoint stays zero and false is returned when nothing remains.
	/// </summary>
	protected bool getSafePosition(GamePlayManager gm, DCPlayer player, Chessman targetChessman, IChessmanAction action, out Vector3 targetPoint) {
		targetPoint = Vector3.zero;
		if(action == null) return false;
		var points = action.getValidPoints();
		List<Chessman> nearTargets = null;
		for(int i = points.Count - 1; i >= 0; i--) {
			nearTargets = gm.bf.unitController.getNearEnemies(DCPlayer.Camp.Dungeon, points[i], UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
			if(nearTargets != null && nearTargets.Count > 0) {
				points.RemoveAt(i);
			}
		}
		
		if(points.Count > 0) {
			targetPoint = points[Random.Range(0, points.Count)];
			return true;
		}
		return false;
	}
}
