/*
 * Gives this unit a power bonus scaled by how many live enemies are present when it enters the
 * battlefield. initParam reads "amount" and "max". shouldExecuteEvent admits only this unit's own
 * entry while it has hp. onReceiveEvent gathers enemy-camp units at the ImmuneLeaderSkill filter
 * level, drops those at zero hp, plays a teleport effect and adds the condition from
 * getAddonConditionData to the unit itself. Subclasses reuse the trigger and override
 * getAddonConditionData, onReceiveEvent or both, which is why amount and max are protected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AddPowerEnemyCount : ChessmanComponent, IDidEnterBattlefield {
	/// <summary>
	/// Bonus per counted unit; protected so subclasses build their own conditions from it.
	/// </summary>
	protected float amount = 1;
	/// <summary>
	/// Upper bound on the total bonus, whatever the count.
	/// </summary>
	protected float max = 5;

	public AddPowerEnemyCount() : base() {
	}

	protected override void initParam(Dictionary<string, string> param) {
		if (param != null) {
			if (param.ContainsKey("amount")) {
				this.amount = float.Parse(param["amount"]);
			}
			if (param.ContainsKey("max")) {
				max  = float.Parse(param["max"]);
			}
		}
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_add_power_enemy_count_title").Replace("{max}", this.max.ToString());
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_add_power_enemy_count_desc").Replace(
			"{num}", this.amount.ToString()).Replace("{max}", this.max.ToString());
	}

	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
	}

	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
	}

	public override bool shouldExecuteEvent(GPEvent e) {
		Chessman c = e.sender as Chessman;
		// The sender check lives only here; onReceiveEvent itself does not repeat it.
		if (c != null && c == this._chessman && c.hp > 0) {
			return true;
		}
		return false;
	}

	public override IEnumerator onReceiveEvent (GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;

		DCPlayer.Camp enemyCamp = gm.getPlayer(this._chessman.camp).againstCamp;
		List<Chessman> enemies = gm.bf.unitController.getChessmanList(
			enemyCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		enemies = gm.bf.unitController.filterZeroHp(enemies);
		// With no live enemies, no effect plays and no condition is added.
		if (enemies != null && enemies.Count > 0) {
			GameObject fx = gm.resourcePool.getNextObject("donut teleporter");
			fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
			yield return new  WaitForSeconds(1.0f);

			ConditionData data = this.getAddonConditionData(enemies.Count);

			this._chessman.cm.addCondition(data, this._chessman);
			yield return new WaitForSeconds(0.2f);
		} else {
			yield return null;
		}
	}

	protected virtual ConditionData getAddonConditionData(int enemyCount) {
		ConditionData data = new ConditionData();
		data.name = "ExtraPower";
		data.param = new Dictionary<string, string>();

		// With 4 enemies and amount 1, increse is 4 and stays under the default max of 5; 7
		// enemies would be capped to 5.
		float increse = enemyCount * this.amount;
		if (increse > this.max) {
			data.param["additionPower"] = this.max.ToString();
		} else {
			data.param["additionPower"] = increse.ToString();
		}

		return data;
	}
}
