/*
 * Takes the base combat strategy's positions and drops each one where getNearEnemies, queried for
 * the Dungeon camp with the ImmuneLeaderSkill filter, finds any unit; a null list passes through.
 */
using System.Collections.Generic;
using UnityEngine;

public class AwayButCombatStrategy : GoodPositionToCombatStrategy {
	protected override List<Vector3> getGoodPositions (GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		List<Vector3> positions = base.getGoodPositions (gm, player, targetChessman);
		if(positions != null) {
			for(int i = positions.Count - 1; i >= 0; i--) {
				List<Chessman> nearTargets = gm.bf.unitController.getNearEnemies(DCPlayer.Camp.Dungeon, positions[i], UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
				if(nearTargets != null && nearTargets.Count > 0) {
					positions.RemoveAt(i);
				}
			}
		}
		return positions;
	}
}
