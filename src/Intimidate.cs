/*
 * When its own chessman enters the battlefield alive, this component stuns every living unit of
 * the opposing camp that passes the ImmuneLeaderSkill filter. onReceiveEvent starts
 * addStunToEnemies, which takes its targets from getValidEnemies. It places one "charge end"
 * effect on each target, waits, then adds a "Stunned" condition to each. The event subscription
 * exists only between _activate and _deactivate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Intimidate : ChessmanComponent, IDidEnterBattlefield {
	
	#region implement IAddon
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
	}
	#endregion
	
	#region implement Command
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_intimidate_title");
	}
	public override string getBattleDescription() {		
		return DCLocalization.instance.Get("battleinfo_intimidate_desc");
	}
	#endregion
	#region implement GPComponent
	public override IEnumerator onReceiveEvent(GPEvent e) {
		Chessman c = e.sender as Chessman;
		if (e.type == Type.DidEnterBattlefield && c == _chessman && _chessman.hp > 0) {
			yield return StartCoroutine(addStunToEnemies());
		}
		yield return null;
	}
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.DidEnterBattlefield, this);
	}
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.DidEnterBattlefield, this);
	}
	#endregion
	
	private IEnumerator addStunToEnemies() {
		List<Chessman> enemyList = getValidEnemies();
		// With no valid enemies neither wait runs, so the event finishes in the same step.
		if (enemyList != null && enemyList.Count > 0) {
			yield return new WaitForSeconds(0.5f);
			GamePlayManager gm = GamePlayManager.instance;
			// The effects are requested in one call with the enemy count, so fxList is indexed in
			// step with enemyList.
			List<GameObject> fxList = gm.resourcePool.getNextObject("charge end", enemyList.Count);
			for (int i = 0; i < enemyList.Count; i++) {
				fxList[i].placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(enemyList[i].point));
			}

			yield return new WaitForSeconds(0.7f);
			// One ConditionData instance is passed to every addCondition call below.
			ConditionData stunnedData = new ConditionData();
			stunnedData.name = "Stunned";
			for (int i = 0; i < enemyList.Count; i++) {
				enemyList[i].cm.addCondition(stunnedData, _chessman);
			}
		}
		yield return null;
	}
	private List<Chessman> getValidEnemies() {
		GamePlayManager gm = GamePlayManager.instance;
		// Targets come from the whole opposing camp, as given by the owner's player's againstCamp,
		// not just nearby squares.
		List<Chessman> enemyList = gm.bf.unitController.getChessmanList(
			gm.getPlayer(_chessman.camp).againstCamp,
			UnitController.CapabilityFilterLevel.ImmuneLeaderSkill
		);

		// The loop walks backwards so removing dead units does not skip any entry.
		for (int i = enemyList.Count - 1; i >= 0; i--) {
			if (enemyList[i].hp <= 0) {
				enemyList.RemoveAt(i);
				continue;
			}
		}
		return enemyList;
	}
}
