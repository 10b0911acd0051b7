/*
 * On BattleStart, counts the living units in columns x 0–1 and in columns x 3–4 over rows z 0–4.
 * It then shows a localized balance or imbalance message with both counts. When the counts differ,
 * it shakes the screen, places an effect on each living Hero-camp unit and stuns them all.
 * onReceiveEvent waits for showInfo to finish before it starts performImbalance, so the dialog is
 * shown and hidden before any effect plays.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DLLibra : ChessmanComponent, IBattleStart {
	
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
	}

	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
	}
	
	public override IEnumerator onReceiveEvent(GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;
		int leftCount = leftSideCount(gm);
		int rightCount = rightSideCount(gm);
		yield return StartCoroutine(showInfo(gm, leftCount, rightCount));
		if (leftCount != rightCount) {
			yield return StartCoroutine(performImbalance(gm));
		}
	}
	
	public int leftSideCount(GamePlayManager gm) {
		int ret = 0;
		// Scans ten cells (x 0–1, z 0–4). A cell counts only when tryGetChessman finds a unit
		// under the ImmuneLeaderSkill filter and that unit's hp is above zero.
		for (int z = 0; z < 5; z++) {
			for (int x = 0; x < 2; x++) {
				Vector3 p = new Vector3(x, z);
				Chessman c;
				if (gm.bf.unitController.tryGetChessman(p, out c, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill) && c.hp > 0) {
					ret += 1;
				}
			}
		}
		return ret;
	}
	
	public int rightSideCount(GamePlayManager gm) {
		int ret = 0;
		for (int z = 0; z < 5; z++) {
			// Mirrors leftSideCount over x 3–4. Column x 2 belongs to neither side, so a unit
			// there never changes the balance.
			for (int x = 3; x < 5; x++) {
				Vector3 p = new Vector3(x, z);
				Chessman c;
				if (gm.bf.unitController.tryGetChessman(p, out c, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill) && c.hp > 0) {
					ret += 1;
				}
			}
		}
		return ret;
	}
	
	private IEnumerator showInfo(GamePlayManager gm, int leftCount, int rightCount) {
		DCLocalization l10n = DCLocalization.instance;
		string message;
		if (leftCount == rightCount) {
			message = l10n.Get("dungeon_libra_balance");
		} else {
			message = l10n.Get("dungeon_libra_imbalance");
		}
		// Both placeholders are filled in either message, for example {left} becomes "3" and
		// {right} becomes "5".
		message = message.Replace("{left}", leftCount.ToString()).Replace("{right}", rightCount.ToString());
		gm.uiController.dialogController.showSmallDialog(message, null, true);
		// The dialog stays up for 2 s and is followed by a 0.5 s gap, so the caller resumes 2.5 s
		// after it started.
		yield return new WaitForSeconds(2);
		gm.uiController.dialogController.hideTopDialog();
		yield return new WaitForSeconds(0.5f);
	}
	
	private IEnumerator performImbalance(GamePlayManager gm) {
		// 收集敌人
		WaitForSeconds wait = new WaitForSeconds(0.5f);
		// The targets are always the Hero camp, whatever camp owns this component.
		List<Chessman> enemies = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		enemies = gm.bf.unitController.filterZeroHp(enemies);
		
		yield return wait;
		// 震动
		float duration = 1f;
		// The shake is started on gm rather than awaited, so it runs while the waits and effects
		// below continue.
		gm.StartCoroutine(gm.uiController.shakeScreen(duration, new Vector3(-0.05f, -0.05f)));
		
		yield return wait;
		// 效果
		if (enemies != null) {
			// fxList is indexed by enemy index, one pooled "charge end" object per enemy, placed
			// at that enemy's local position.
			List<GameObject> fxList = gm.resourcePool.getNextObject("charge end", enemies.Count);
			for (int i = 0; i < enemies.Count; i++) {
				fxList[i].placeIn(gm.bf.effectFolder, enemies[i].transform.localPosition);
			}
			
			yield return wait;
		
			// 施加Stunned
			for (int i = 0; i < enemies.Count; i++) {
				// Each enemy gets its own new ConditionData instance.
				ConditionData stunned = new ConditionData();
				stunned.name = "Stunned";
				enemies[i].cm.addCondition(stunned, null);
			}
			yield return wait;
		}
	}
}
