/*
 * Picks a random point holding a chessman from the valid points, keeping only chessmen of an
 * optional camp whose rarity is at or above a threshold, both read from the param map.
 */
using UnityEngine;
using System.Collections.Generic;

public class RarityTargeting : DCScriptBase, ITargeting {	
	/// <summary>
	/// Camp and rarity are fields, so a param map lacking either key reuses the value from the
	/// previous call.
	/// </summary>
	string targetCamp;
	int rarity = 1;

	public bool getTargetPoint (GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints, Dictionary<string, string> param, out Vector3 targetPoint) {
		targetPoint = Vector3.zero;

		// keyword camp determine enemy or friend
		if (param != null) {
			if (param.ContainsKey("camp")) {
				targetCamp = param["camp"];
			}
			if (param.ContainsKey("rarity")) {
				rarity = int.Parse(param["rarity"]);
			}
		}

		// common step, get all chessman in move range
		List<Chessman> enemies = new List<Chessman>();
		if (validPoints != null) {
			Chessman chessman;
			for (int i = 0; i < validPoints.Count; i ++) {
				if (gm.bf.unitController.tryGetChessman(validPoints[i], out chessman, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill)) {
					enemies.Add(chessman);
				}
			}
		}

		// select by camp
		if (!string.IsNullOrEmpty(targetCamp)) {
			DCPlayer.Camp selectedCamp = (DCPlayer.Camp) System.Enum.Parse(typeof(DCPlayer.Camp), targetCamp);
			for (int i = enemies.Count - 1; i >= 0; i --) {
				if (enemies[i].camp != selectedCamp) {
					enemies.RemoveAt(i);
				}
			}
		}
		
		// select by rarity
		for (int i = enemies.Count - 1; i >= 0; i --) {
			// A chessman is kept when its rarity is at least the threshold. With the default of 1,
			// only rarity below 1 is dropped.
			if (enemies[i].rarity < rarity) {
				enemies.RemoveAt(i);
			}
		}

		// out put
		if (enemies.Count > 0) {
			// Integer Random.Range excludes the upper bound, so any index from 0 to Count-1 can be
			// picked.
			Chessman target = enemies[Random.Range(0, enemies.Count)];
			targetPoint = target.point;
			return true;
		} else {
			return false;
		}
	}
}
