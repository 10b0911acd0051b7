using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Makes this unit shoot at each enemy unit that enters the battlefield, while both units are
/// alive. onAddToChessman reads "power", "percent" and "effect" from the component parameters.
/// shootTarget then shows an exclamation mark and plays this unit's attack animation. It flies the
/// projectile to the target, rolls against percent, and passes the result to the target's
/// takeDamage. A miss still goes through takeDamage, flagged with "isMiss", so the target handles
/// the miss itself.
/// </summary>
public class Alert : ChessmanComponent, IDidEnterBattlefield {
	/// <summary>
	/// Damage power written into the damage data of every shot.
	/// </summary>
	private float power = 1;
	/// <summary>
	/// Hit chance on a 0–100 scale.
	/// </summary>
	private float percent = 50; // 50%
	/// <summary>
	/// Resource pool name of the projectile; only the five names checked in onAddToChessman are
	/// kept.
	/// </summary>
	private string effect = "arrow";

	public Alert() : base() {
	}

	public override string getAddonIconName() {
		// 预警攻击有战斗描述，不显示图标
		return null;
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_alert_title").Replace("{num}", this.power.ToString());
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_alert_desc").Replace(
			"{num}", this.power.ToString()).Replace("{percent}", this.percent.ToString());
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);

		// parameter
		if ((this._componentData.param != null)) {
			if (this._componentData.param.ContainsKey("power")) {
				this.power = float.Parse(this._componentData.param["power"]);
			}
			if (this._componentData.param.ContainsKey("percent")) {
				this.percent = float.Parse(this._componentData.param["percent"]);
			}
			if (this._componentData.param.ContainsKey("effect") && !string.IsNullOrEmpty(this._componentData.param["effect"])) {
				this.effect = this._componentData.param["effect"];
				// An unsupported name logs a warning and falls back to "arrow"; an empty value is
				// skipped earlier and keeps the current effect.
				if (effect != "fireball" && effect != "arrow" && effect != "rock" && effect != "shell" && effect != "plasma ball") {
					Debug.LogWarning("[RemoteAttack][onAdd] Not supported effect: " + effect);
					effect = "arrow";
				}
			}
		}
	}

	public override IEnumerator onReceiveEvent (GPEvent e) {
		Chessman c = e.sender as Chessman;

		// The sender is the entering unit, so this fires for enemies only; allied entries are
		// ignored.
		if (_chessman.isEnemy(c) && c.hp > 0 && this._chessman.hp > 0) {
			yield return StartCoroutine(shootTarget(c));
		}

		yield return null; 
	}

	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
	}

	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
	}

	private IEnumerator shootTarget(Chessman target) {
		GamePlayManager gm = GamePlayManager.instance;
		GameObject exclamation = gm.resourcePool.getNextObject("alert");
		// The offset of 32, 32 moves the mark up and to the right of this unit's cell.
		exclamation.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(this._chessman.point) + new Vector3(32, 32));	// [Defect] hard code position offset
		exclamation.GetComponent<Animation>().Play("alert");
		yield return new WaitForSeconds(1.0f);
		// The exclamation is hidden after its one-second animation, before the attack starts.
		NGUITools.SetActiveSelf(exclamation, false);

		Vector3 fromPosition = gm.bf.pointToLocalPosition(this._chessman.point);
		Vector3 toPosition = gm.bf.pointToLocalPosition(target.point);

		// play attacking animation
		_chessman.attackingDepth();
		Vector3 offset = _chessman.offsetPointToOffsetVector(fromPosition, toPosition);
		_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(offset), (Action)null, true);

		// Waits 14 frames at 30 fps, about 0.47 s, so the projectile leaves at the right point of
		// the attack clip.
		yield return new WaitForSeconds(14.0f / 30.0f);	// animation clip offset

		// 960 local units per second; a target 480 units away gives a flight time of 0.5 s.
		float speed = 160.0f * 6;
		float duration = Vector3.Distance(fromPosition, toPosition) / speed;
		GameObject effectObj = gm.resourcePool.getNextObject(this.effect);
		effectObj.placeIn(gm.bf.effectFolder, fromPosition);
		// The angle points the projectile along the flight line; a target straight above gives 90
		// degrees.
		float rad = Mathf.Atan2(toPosition.y - fromPosition.y, toPosition.x - fromPosition.x);
		effectObj.transform.localRotation = Quaternion.Euler(0, 0, rad * Mathf.Rad2Deg);	// start with top
		DCTweenPosition.Begin(effectObj, duration, toPosition);
		yield return new WaitForSeconds(duration);
		NGUITools.SetActiveSelf(effectObj, false);

		// Hits when percent exceeds a roll from DCUtility.RandomRange(0, 100), so the default of
		// 50 hits about half the time.
		bool isHit = (this.percent > DCUtility.RandomRange(0, 100));

		// Starts from the event center's default damage data for this attacker and target, then
		// sets power.
		Hashtable damageData = gm.eventCenter.getDefaultDamageData(this._chessman, this, target);
		damageData["power"] = this.power;
		if (isHit) {
			// full damage
			GameObject fx = gm.resourcePool.getNextObject("hit");
			fx.placeIn(gm.bf.effectFolder, toPosition);
		} else {
			// miss
			damageData["isMiss"] = true;
		}

		// The attack coroutine waits until the target has finished handling the damage.
		yield return StartCoroutine(target.takeDamage(this._chessman, damageData));
	}
}
