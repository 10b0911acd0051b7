/*
 * Uses the away-from-enemy placement only on listed turn numbers: the base check must pass, the
 * current turn must be in the parsed list, and a safe point must exist.
 */
using UnityEngine;
using System.Collections.Generic;

public class AwayEnemyByTurnStrategy : AwayEnemyStrategy {
	private List<int> applyTurns = new List<int>();

	public override void init (string[] chesspieces, Dictionary<string, string> param, float skipRate)
	{
		base.init (chesspieces, param, skipRate);
		if(param != null) {
			if(param.ContainsKey("turns") && !string.IsNullOrEmpty(param["turns"])) {
				// For "1,,x,3" the empty entry is dropped and x fails to parse, leaving turns 1
				// and 3; with no turns key the list stays empty and the check never passes.
				string[] result = param["turns"].Split(new string[]{","}, System.StringSplitOptions.RemoveEmptyEntries);
				if(result != null) {
					int turn = 0;
					for(int i = 0 ; i < result.Length; i++) {
						if(int.TryParse(result[i], out turn)) {
							applyTurns.Add(turn);
						}
					}
				}
			}
		}
	}

	public override bool checkCurrentChessman (GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		if(base.checkCurrentChessman(gm, player, targetChessman) && applyTurns.Contains(gm.currentTurnNumber)) {
			Vector3 targetPoint;
			var action = getAction(targetChessman);
			return getSafePosition(gm, player, targetChessman, action, out targetPoint);
		}
		return false;
	}
}
