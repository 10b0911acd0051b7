/*
 * Grants extra max HP scaled by the number of damaged units on the field. The hurt count comes
 * from AddPowerHurtCount.onReceiveEvent, and only the texts and the condition change here.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AddHpHurtCount : AddPowerHurtCount {
	public AddHpHurtCount() : base() {
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_add_hp_hurt_count_title").Replace("{max}", this.max.ToString());
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_add_hp_hurt_count_desc").Replace(
			"{num}", this.amount.ToString()).Replace("{max}", this.max.ToString());
	}

	/// <summary>
	/// Despite its name, enemyCount receives the hurt-unit count here; additionMaxHp is min(count ×
	/// amount, max), so 2 hurt units at amount 1 give 2.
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
