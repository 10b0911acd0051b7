/*
 * When the SelfDieListener base runs perform, shows a ground aura at this chessman's point and
 * waits one second. Then, only for a Hero-camp chessman, it adds amount SP to each of the hero's
 * leaders and shows an SP number over each one. The amount comes from the "amount" param and
 * defaults to 1. getDeadFx returns null, so this addon supplies no dead effect of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Heritage : SelfDieListener {
	private float amount = 1f;

	public Heritage() {}

	public override bool canBeDispelled() {
		return true;
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
		if(this._componentData.param != null) {
			Dictionary<string, string> param = _componentData.param;
			if(param.ContainsKey("amount")) {
				this.amount = float.Parse(param["amount"]);
			}
		}
	}

	public override string getBattleTitle () {
		return DCLocalization.instance.Get("battleinfo_heritage_title").Replace("{num}", amount.ToString());
	}

	public override string getBattleDescription () {
		return DCLocalization.instance.Get("battleinfo_heritage_desc").Replace("{num}", amount.ToString());
	}

	public override string getAddonIconName () {
		return null;
	}

	protected override UnityEngine.GameObject getDeadFx (GamePlayManager gm) {
		return null;
	}

	protected override IEnumerator perform (GamePlayManager gm, GPEvent e) {
		GameObject fx = gm.resourcePool.getNextObject("ground aura");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(this._chessman.point));
		yield return new WaitForSeconds(1f);
		// gain SP
		if(_chessman.camp == DCPlayer.Camp.Hero) {
			if(gm.hero.leader != null && gm.hero.leader.Count > 0) {
				for(int i = 0; i < gm.hero.leader.Count; i++) {
					GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.SP);
					number.transform.localPosition = gm.bf.getLocalPositionByChessman(gm.hero.leader[i]);
					number.label.text = string.Format("{0}", amount);
					number.jump();
					// Each leader gains the full amount: amount 2 with two leaders adds 2 to each.
					gm.hero.leader[i].sp += amount;
				}
			}
		}
		yield return null;
	}
}
