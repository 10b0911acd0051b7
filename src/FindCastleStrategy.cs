/*
 * Picks a random valid point of the chessman's action that holds a castle with a style other than
 * None. The check and the play both recompute this, and the play yields a single null without
 * acting when no point qualifies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FindCastleStrategy : FooStrategy {
	
	public override bool checkCurrentChessman (GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		if(base.checkCurrentChessman(gm, player, targetChessman)) {
			Vector3 targetPoint;
			var action = getAction(targetChessman);
			return getGoodPosition(gm, targetChessman, action, out targetPoint);
		}
		return false;
	}
	
	public override IEnumerator playChessman (GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		var action = getAction(targetChessman);
		Vector3 targetPoint;
		if(getGoodPosition(gm, targetChessman, action, out targetPoint)) {
			yield return gm.StartCoroutine(action.onConfirmPoint(targetPoint));
		} else {
			yield return null;
		}
	}
	
	/// <summary>
	/// The point list from getValidPoints is filtered in place from the end backward; with points
	/// A, B, C where only B has a styled castle, B is the only candidate.
	/// </summary>
	private bool getGoodPosition(GamePlayManager gm, Chessman targetChessman, IChessmanAction action, out Vector3 targetPoint) {
		targetPoint = Vector3.zero;
		if(action == null) return false;

		List<Vector3> points = action.getValidPoints();
		if(points == null || points.Count == 0) return false;

		GamePlayCastle castle;
		for(int i = points.Count - 1; i >= 0; i--) {
			// Keeps only points with a castle; a None style is a plain cell.
			if(!gm.bf.castleController.tryGetCastle(points[i], out castle)) {
				points.RemoveAt(i);
			} else if(castle.getStyle() == GamePlayCastle.Style.None) {
				points.RemoveAt(i);
			}
		}

		if(points.Count == 0) {
			return false;
		}
		targetPoint = points[Random.Range(0, points.Count)];
		return true;
	}
}
