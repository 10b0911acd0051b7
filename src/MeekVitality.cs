/*
 * This component uses the same trigger, target rules and animation as MeekBless but casts an
 * ExtraHp condition carrying additionMaxHp. initParam reads "additionMaxHp", and the title and
 * description show that value.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeekVitality : MeekBless {
	protected float additionMaxHp = 1f;
	
	protected override void initParam(Dictionary<string, string> param) {
		if (param != null && param.ContainsKey("additionMaxHp")) {
			additionMaxHp = float.Parse(param["additionMaxHp"]);
		}
	}
	#region implement Command
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_meek_vitality_title").Replace("{num}", additionMaxHp.ToString());
	}
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_meek_vitality_desc").Replace("{num}", additionMaxHp.ToString());
	}
	#endregion

	/// <summary>
	/// Overriding this method alone changes the effect; the timing in perform stays the same.
	/// </summary>
	protected override void castOnTarget(Chessman target) {
		ConditionData data = new ConditionData();
		data.name = "ExtraHp";
		data.param = new Dictionary<string, string>();
		data.param["additionMaxHp"] = additionMaxHp.ToString();
		target.cm.addCondition(data, _chessman);
	}
}
