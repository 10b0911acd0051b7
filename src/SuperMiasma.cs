using UnityEngine;
using System.Collections.Generic;
using System;

// 毒雾增强版，转为全体减攻，全体命中的减益附加慢性毒效果
public class SuperMiasma : Miasma {	
	public SuperMiasma() : base() {
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_super_miasma_title").Replace("{num}", this.powerReduction.ToString());
	}

	public override string getBattleDescription() {
		DCLocalization loca = DCLocalization.instance;
		string desc = loca.Get("battleinfo_super_miasma_desc");
		desc = desc.Replace("{num}", this.powerReduction.ToString());
		// The chronic poison title goes inside the main text in place of {chronic_poison}.
		string poisonText = loca.Get("battleinfo_chronic_poison_title").Replace("{num}", this.poisonDamage.ToString());
		desc = desc.Replace("{chronic_poison}", poisonText);
		return desc;
	}

	// @Override
	protected override List<Chessman> getTargets(GamePlayManager gm) {
		// getChessmanList is called with no camp argument.
		List<Chessman> targets = gm.bf.unitController.getChessmanList(
									UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		targets = gm.bf.unitController.filterZeroHp(targets);
		return targets;
	}
}
