/*
 * When the SelfDieListener base runs perform, stops the "dark ball" dead effect and plays a
 * "poison ball" at this chessman's point. After 0.3 s, every living chessman that getTargets
 * returns receives a PowerReduction condition and a ChronicPoison condition. Their strengths come
 * from the "powerReduction" and "poisonDamage" params, both defaulting to 1. getTargets and the
 * fields are open to subclasses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Miasma : SelfDieListener {
	protected float powerReduction = 1f;
	protected float poisonDamage = 1f;

	public Miasma() {}

	public override bool canBeDispelled() {
		return true;
	}

	public override string getBattleTitle () {
		return DCLocalization.instance.Get("battleinfo_miasma_title").Replace("{num}", powerReduction.ToString());
	}
	
	public override string getBattleDescription () {
		DCLocalization local = DCLocalization.instance;
		string str = local.Get("battleinfo_miasma_desc");
		str = str.Replace("{num}", powerReduction.ToString());
		
		// The chronic poison title, filled in with poisonDamage, is placed into the
		// {chronic_poison} slot of the description.
		string strPoison = local.Get("battleinfo_chronic_poison_title").Replace("{num}", poisonDamage.ToString());
		str = str.Replace("{chronic_poison}", strPoison);
		return str;
	}
	
	public override string getAddonIconName () {
		return null;
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
		if(_componentData != null && _componentData.param != null) {
			Dictionary<string, string> param = _componentData.param;
			if(param.ContainsKey("powerReduction")) {
				this.powerReduction = float.Parse(param["powerReduction"]);
			}
			if(param.ContainsKey("poisonDamage")) {
				this.poisonDamage = float.Parse(param["poisonDamage"]);
			}
		}
	}

	protected override UnityEngine.GameObject getDeadFx(GamePlayManager gm) {
		return gm.resourcePool.getNextObject("dark ball");
	}

	protected override IEnumerator perform (GamePlayManager gm, GPEvent e) {
		yield return gm.StartCoroutine(stopDeadFx(gm));
		GameObject fx = gm.resourcePool.getNextObject("poison ball");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(this._chessman.point));
		
		yield return new WaitForSeconds(0.3f);
		List<Chessman> targets = this.getTargets(gm);
		if(targets.Count > 0) {
			// Both conditions are built once and passed to every target's addCondition.
			ConditionData powerReductionData = new ConditionData();
			powerReductionData.name = "PowerReduction";
			powerReductionData.param = new Dictionary<string, string>();
			// The condition params use keys of their own ("reductionPower", "damage"), not this
			// addon's param names, and their values are stored as strings.
			powerReductionData.param["reductionPower"] = this.powerReduction.ToString();
			ConditionData poisonData = new ConditionData();
			poisonData.name = "ChronicPoison";
			poisonData.param = new Dictionary<string, string>();
			poisonData.param["damage"] = this.poisonDamage.ToString();
			for(int i = 0; i < targets.Count; i++) {
				targets[i].cm.addCondition(powerReductionData, this._chessman);
				targets[i].cm.addCondition(poisonData, this._chessman);
			}
			// The 0.5 s pause happens only when at least one target was affected.
			yield return new WaitForSeconds(0.5f);
		}
		
		yield return null;
	}

	protected virtual List<Chessman> getTargets(GamePlayManager gm) {
		List<Chessman> targets = gm.bf.unitController.getNearChessman(this._chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		
		// remove dead target
		for(int i = targets.Count - 1; i >= 0; i--) {
			if(targets[i].hp <= 0f) {
				targets.RemoveAt(i);
			}
		}
		
		return targets;
	}
}
