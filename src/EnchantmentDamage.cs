/*
 * A chessman component that acts when a battle ends. It plays a red aura effect at its own board
 * point and damages the chessman standing there with a configurable power, which defaults to 1. It
 * is registered for BattleEnd events only between _activate and _deactivate. A target is hit only
 * if it is alive and either shares the component's camp or the component is Neutral. In both cases
 * the effect's particles are stopped at the end.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnchantmentDamage : ChessmanComponent, IBattleEnd {
	float power = 1;


	protected override void initParam(Dictionary<string, string> param) {
		if (param != null && param.ContainsKey("power")) {
			// float.Parse throws on a non-numeric value and reads it with the current culture's
			// number format.
			this.power = float.Parse(param["power"]);
		}
	}

	public override string getBattleDescription() {
		if (this._componentContainer.camp == DCPlayer.Camp.Hero) {
			// Hero and Dungeon camps each get their own localized text, and any other camp gets
			// the generic key. In all three, {num} becomes the power, e.g. "1" or "2.5".
			return DCLocalization.instance.Get("battleinfo_enchantment_damage_player").Replace("{num}", this.power.ToString());
		} else if (this._componentContainer.camp == DCPlayer.Camp.Dungeon) {
			return DCLocalization.instance.Get("battleinfo_enchantment_damage_enemy").Replace("{num}", this.power.ToString());
		}
		return DCLocalization.instance.Get("battleinfo_enchantment_damage").Replace("{num}", this.power.ToString());
	}

	#region --- IActivate Part -------
	protected override void _activate() {
		GamePlayManager.instance.eventCenter.register(Type.BattleEnd, this);
	}

	protected override void _deactivate() {
		GamePlayManager.instance.eventCenter.unregister(Type.BattleEnd, this);
	}
	#endregion


	public override IEnumerator onReceiveEvent(GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;
		Chessman chessUnderMe = null;
		// play FX
		GameObject fx = gm.resourcePool.getNextObject("magic aura c red");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(this._componentContainer.point));

		yield return new WaitForSeconds(0.5f);
		
		// If the lookup under the ImmuneLeaderSkill filter fails, no damage is dealt, but the
		// effect is still stopped below.
		if (gm.bf.unitController.tryGetChessman(this._componentContainer.point, out chessUnderMe, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill)) {
			if (chessUnderMe != null && chessUnderMe.hp > 0f) {

				if (this._componentContainer.camp == DCPlayer.Camp.Neutral || this._componentContainer.camp == chessUnderMe.camp) {
					yield return new WaitForSeconds(1f);

					Hashtable damageData = gm.eventCenter.getDefaultDamageData(null, this, chessUnderMe);
					damageData["power"] = this.power;
					// The damage coroutine is awaited so the particles stop only after damage has
					// played out.
					yield return StartCoroutine(chessUnderMe.takeDamage(Vector3.zero, damageData));
				}
			}
		}

		// Only particle emission is stopped; the pooled effect object itself is not handed back
		// here.
		ParticleSystem p = fx.GetComponent<ParticleSystem>();
		if (p != null) {
			p.Stop();
		}
	}
}
