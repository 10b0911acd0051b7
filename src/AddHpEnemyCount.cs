/*
 * Grants extra max HP instead of extra power, scaled by the number of live enemies when the unit
 * enters. It keeps the parent's trigger and enemy count and replaces only the texts and the
 * condition it builds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AddHpEnemyCount : AddPowerEnemyCount {
	public AddHpEnemyCount() : base() {
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_add_hp_enemy_count_title").Replace("{max}", this.max.ToString());
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_add_hp_enemy_count_desc").Replace(
			"{num}", this.amount.ToString()).Replace("{max}", this.max.ToString());
	}

	/// <summary>
	/// Builds an "ExtraHp" condition whose additionMaxHp is min(enemyCount × amount, max); with 3
	/// enemies, amount 2 and max 5, the 6 is capped to 5.
	/// </summary>
	protected override ConditionData getAddonConditionData(int enemyCount) {
		ConditionData data = new ConditionData();
		data.name = "ExtraHp";
		data.param = new Dictionary<string, string>();

		float increse = enemyCount * this.amount;
		if (increse > this.max) {
			data.param["additionMaxHp"] = this.max.ToString();
		} else {
			data.param["additionMaxHp"] = increse.ToString();
		}

		return data;
	}
}
