/*
 * Applies a PowerReduction condition to every live enemy unit, both when this unit enters the
 * battlefield alive and when it dies. Entry events are handled here. Death events go to the
 * SelfDieListener base, which calls the same perform for this unit's own death. getDeadFx returns
 * null, so no death effect is placed and stopDeadFx is never reached. getTargets, getAddon and
 * getFxListForTargets are virtual so subclasses can change who is hit, which condition is applied
 * and which effects play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JsonFx.Json;

// 进场或阵亡时，令敌方场上所有单位减攻N
public class Raspberry : SelfDieListener, IDidEnterBattlefield {
	/// <summary>
	/// Power removed from each target, written into the condition's "reductionPower".
	/// </summary>
	protected float amount = 2.0f;  // N

	public Raspberry() : base() {
	}

	// initialize data, must call after setting _componentData
	protected override void initParam(Dictionary<string, string> param) {
		if (param != null) {
			if (param.ContainsKey("amount")) {
				this.amount = float.Parse(param["amount"]);
			}
		}
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_raspberry_title").Replace(
			"{num}", this.amount.ToString());
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_raspberry_desc").Replace(
			"{num}", this.amount.ToString());
	}

	public override string getAddonIconName() {
		return null;
	}

	public override IEnumerator onReceiveEvent(GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;

		// Only DidEnterBattlefield is handled here; DidDie falls through to the base, which checks
		// that the dead unit is this one.
		if (e.type == ChessmanComponent.Type.DidEnterBattlefield) {
			Chessman c = e.sender as Chessman;
			if (c == _chessman && _chessman.hp > 0) {
				yield return StartCoroutine(this.perform(gm, e));
			} else {
				yield return null;
			}
		} else {
			yield return gm.StartCoroutine(base.onReceiveEvent(e));
		}
	}

	protected override void _activate() {
		// The base call keeps the DidDie and death-animation registrations alongside the entry
		// registration.
		base._activate();

		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
	}

	protected override void _deactivate() {
		base._deactivate();

		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
	}

	protected override GameObject getDeadFx(GamePlayManager gm) {
		return null;
	}

	protected override IEnumerator perform(GamePlayManager gm, GPEvent e) {
		List<Chessman> targets = this.getTargets(gm);
		// With no live targets, nothing plays and no time passes.
		if (targets == null || targets.Count <= 0) {
			yield break;
		}

		// One WaitForSeconds is reused; the sequence is a 0.5 s wait, the leaves effect, 1 s, then
		// the conditions and skull effects, then 0.5 s.
		WaitForSeconds wait = new WaitForSeconds(0.5f);
		yield return wait;
		GameObject fx = gm.resourcePool.getNextObject("shield leaves");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(this._chessman.point));
		yield return wait;
		yield return wait;
		// The list is indexed in parallel with targets, one effect object per target.
		List<GameObject> fxList = this.getFxListForTargets(gm, targets);
		for (int i = 0; i < targets.Count; i++) {
			targets [i].cm.addCondition(this.getAddon(), this._chessman);
			fxList [i].placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(targets [i].point));
		}
		yield return wait;
	}

	protected virtual List<Chessman> getTargets(GamePlayManager gm) {
		List<Chessman> targets = gm.bf.unitController.getChessmanList(
			                        gm.getPlayer(this._componentContainer.camp).againstCamp,
			                        UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if (targets != null) {
			// Walking backwards keeps RemoveAt from skipping entries while dead units are removed.
			for (int i = targets.Count - 1; i >= 0; i--) {
				if (targets [i].hp <= 0) {
					targets.RemoveAt(i);
				}
			}
		}
		return targets;
	}

	protected virtual ConditionData getAddon() {
		ConditionData data = new ConditionData();
		data.name = "PowerReduction";
		data.param = new Dictionary<string, string>();
		data.param["reductionPower"] = this.amount.ToString();

		return data;
	}

	protected virtual List<GameObject> getFxListForTargets(GamePlayManager gm, List<Chessman> targets) {
		// Asks the pool for exactly targets.Count objects to match the loop in perform.
		return gm.resourcePool.getNextObject("skull resonance", targets.Count);
	}
}
