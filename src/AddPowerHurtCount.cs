/*
 * Gives the power bonus per damaged unit instead of per enemy. It keeps the parent's entry trigger
 * and parameters and counts units of both camps whose hp differs from maxHp, before adding the
 * capped ExtraPower condition to itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AddPowerHurtCount : AddPowerEnemyCount {
	public AddPowerHurtCount() : base() {
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_add_power_hurt_count_title").Replace("{max}", this.max.ToString());
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_add_power_hurt_count_desc").Replace(
			"{num}", this.amount.ToString()).Replace("{max}", this.max.ToString());;
	}

	public override IEnumerator onReceiveEvent (GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;

		// This overload takes no camp, so the list covers units of both sides at the
		// ImmuneLeaderSkill filter level.
		List<Chessman> hurtUnits = gm.bf.unitController.getChessmanList(
			                            UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		// Walking backwards keeps RemoveAt from skipping the element after each removal; units at
		// zero hp are not removed, so they count as hurt.
		for (int i = hurtUnits.Count - 1; i >= 0; i--) {
			if (hurtUnits [i].hp == hurtUnits [i].maxHp) {
				hurtUnits.RemoveAt(i);
			}
		}

		if (hurtUnits != null && hurtUnits.Count > 0) {
			GameObject fx = gm.resourcePool.getNextObject("donut teleporter");
			fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
			yield return new  WaitForSeconds(1.0f);

			ConditionData data = this.getAddonConditionData(hurtUnits.Count);

			this._chessman.cm.addCondition(data, this._chessman);
			yield return new WaitForSeconds(0.2f);
		} else {
			yield return null;
		}
	}
}
