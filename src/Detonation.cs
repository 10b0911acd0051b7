/*
 * Deals damage to the living chessmen near this one when the SelfDieListener base runs perform,
 * after first shaking and hiding a "shell" effect. The damage power comes from the "power" param
 * and defaults to 1; the title and description show the same value. The steps run in order:
 * perform awaits stopDeadFx, places a "landing03" effect, waits 0.4 s, then starts one takeDamage
 * coroutine per target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Detonation : SelfDieListener {
	/// <summary>
	/// Stays at 1 when the param is absent; float.Parse throws if the param text is not a number.
	/// </summary>
	private float power = 1f;

	public Detonation() {}

	public override bool canBeDispelled() {
		return true;
	}

	public override string getBattleTitle () {
		return DCLocalization.instance.Get("battleinfo_detonation_title").Replace("{num}", power.ToString());
	}

	public override string getBattleDescription () {
		return DCLocalization.instance.Get("battleinfo_detonation_desc").Replace("{num}", power.ToString());
	}

	public override string getAddonIconName () {
		return null;
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
		if(_componentData != null && _componentData.param != null) {
			Dictionary<string, string> param = _componentData.param;
			if(param.ContainsKey("power")) {
				this.power = float.Parse(param["power"]);
			}
		}
	}

	protected override UnityEngine.GameObject getDeadFx (GamePlayManager gm) {
		return gm.resourcePool.getNextObject("shell");
	}

	protected override void placeDeadFx (GamePlayManager gm) {
		base.placeDeadFx (gm);
		if(deadFx != null) {
			// Shrinks the shell effect that the base class placed to 70% on x and y.
			deadFx.transform.localScale = new Vector3(0.7f, 0.7f);
		}
	}

	/// <summary>
	/// Waits 0.7 s, shakes the effect for 0.5 s, then hides it. Clearing deadFx afterwards means a
	/// later call skips straight to the single-frame yield.
	/// </summary>
	protected override IEnumerator stopDeadFx (GamePlayManager gm) {
		if(deadFx != null) {
			yield return new WaitForSeconds(0.7f);
			float shakeDuration = 0.5f;
			yield return gm.StartCoroutine(gm.uiController.shakePosition(deadFx, shakeDuration));
			NGUITools.SetActiveSelf(deadFx, false);
			deadFx = null;
		}
		yield return null;
	}

	protected override IEnumerator perform (GamePlayManager gm, GPEvent e) {
		yield return gm.StartCoroutine(stopDeadFx(gm));
		GameObject fx = gm.resourcePool.getNextObject("landing03");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(this._chessman.point));

		List<Chessman> targets = this.getDamageTargets();
		if(targets.Count > 0) {
			yield return new WaitForSeconds(0.4f);
			// Only the last hit is awaited. With three targets, hits 0 and 1 start without waiting
			// and hit 2 is yielded on, so perform resumes when that last coroutine ends.
			for(int i = 0; i < targets.Count; i++) {
				Hashtable damageData = gm.eventCenter.getDefaultDamageData(this._chessman, this, targets[i]);
				damageData["power"] = this.power;
				if(i == targets.Count - 1) {
					yield return gm.StartCoroutine(targets[i].takeDamage(this._chessman, damageData));
				} else {
					gm.StartCoroutine(targets[i].takeDamage(this._chessman, damageData));
				}
			}
		}
	}

	private List<Chessman> getDamageTargets() {
		GamePlayManager gm = GamePlayManager.instance;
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
