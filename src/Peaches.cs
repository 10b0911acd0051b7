/*
 * A Raspberry variant that targets every living chessman in the component container's camp except
 * this chessman. It builds an ExtraHp condition whose additionMaxHp is amount, and fetches one
 * "pickup heart" effect per target. The title and description use the peaches keys with the same
 * amount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Peaches : Raspberry {
	public Peaches() {}

	public override string getBattleTitle () {
		return DCLocalization.instance.Get("battleinfo_peaches_title").Replace("{num}", amount.ToString());
	}
	
	public override string getBattleDescription () {
		return DCLocalization.instance.Get("battleinfo_peaches_desc").Replace("{num}", amount.ToString());
	}

	protected override List<Chessman> getTargets(GamePlayManager gm) {
		List<Chessman> targets = gm.bf.unitController.getChessmanList(this._componentContainer.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		// A null list is passed back unchanged as null.
		if(targets != null) {
			for(int i = targets.Count - 1; i >= 0; i--) {
				if(targets[i].hp <= 0f) {
					targets.RemoveAt(i);
				}
			}
			// remove self
			targets.Remove(_chessman);
		}
		
		return targets;
	}
	
	protected override ConditionData getAddon() {
		ConditionData data = new ConditionData();
		data.name = "ExtraHp";
		data.param = new Dictionary<string, string>();
		data.param["additionMaxHp"] = amount.ToString();
		return data;
	}
	
	protected override List<UnityEngine.GameObject> getFxListForTargets(GamePlayManager gm, System.Collections.Generic.List<Chessman> targets) {
		// Requests exactly one heart effect per target, so the effect count matches targets.Count.
		return gm.resourcePool.getNextObject("pickup heart", targets.Count);
	}
}
