/*
 * Responds to each DidDie event sent by a chessman other than this one, provided this chessman
 * still has hp. It launches a projectile at one random living enemy for power damage and then
 * damages this chessman for self. Both values come from params and default to 1, and both appear
 * in the description. onReceiveEvent chooses the target through getTarget and awaits attackFlow,
 * so each death triggers one complete attack sequence before the handler returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FuneralSongs : ChessmanComponent, IDidDie {
	private float power = 1f;
	/// <summary>
	/// Damage this chessman deals to itself after each attack it makes.
	/// </summary>
	private float self = 1f;

	public FuneralSongs() {}
		
	public override bool canBeDispelled() {
		return true;
	}

	public override string getBattleTitle () {
		return DCLocalization.instance.Get("battleinfo_funerals_songs_title").Replace("{num}", this.power.ToString());
	}
	
	public override string getBattleDescription () {
		return DCLocalization.instance.Get("battleinfo_funerals_songs_desc").Replace("{num}", this.power.ToString()).Replace("{self}", this.self.ToString());
	}

	public override string getAddonIconName () {
		return null;
	}

	public override ChessmanComponent.Type getComponentType() {
		return ChessmanComponent.Type.DidDie;
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
		if(_componentData != null && _componentData.param != null) {
			Dictionary<string, string> param = _componentData.param;
			if(param.ContainsKey("power")) {
				this.power = float.Parse(param["power"]);
			}
			if(param.ContainsKey("self")) {
				this.self = float.Parse(param["self"]);
			}
		}
	}

	public override IEnumerator onReceiveEvent(GPEvent e) {
		// A non-Chessman sender casts to null, which differs from this chessman, so it passes this
		// check.
		if(e.sender as Chessman == this._chessman) {
			yield break;
		}
		if(this._chessman.hp > 0f) { // attack
			Chessman target = this.getTarget();
			if(target != null) {
				yield return StartCoroutine(this.attackFlow(target, e.data));
			}
		}
		yield return null;
	}

	protected override void _activate () {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.DidDie, this);
	}
	
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.DidDie, this);
	}

	private Chessman getTarget() {
		GamePlayManager gm = GamePlayManager.instance;
		// The enemy camp is the againstCamp of the player that owns this chessman's camp.
		DCPlayer.Camp enemyCamp = gm.getPlayer(this._chessman.camp).againstCamp;
		List<Chessman> targetList = gm.bf.unitController.getChessmanList(enemyCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

		if(targetList == null) {
			return null;
		}
		// Backward removal of enemies at 0 hp; if none remain, the method returns null and no
		// attack happens.
		for(int i = targetList.Count - 1; i >= 0; i--) {
			if(targetList[i].hp <= 0f) {
				targetList.RemoveAt(i);
			}
		}
		if(targetList.Count > 0) {
			// The integer overload of Random.Range excludes its upper bound, so the index runs
			// from 0 to Count - 1.
			return targetList[UnityEngine.Random.Range(0, targetList.Count)];
		}
		return null;
	}

	private IEnumerator attackFlow(Chessman target, Hashtable didDieData) {
		GamePlayManager gm = GamePlayManager.instance;

		//attacking effect
		Vector3 p1 = gm.bf.pointToLocalPosition(this._chessman.point);
		Vector3 p2 = gm.bf.pointToLocalPosition(target.point);
		
		float speed = 640f;
		// Travel time scales with distance: targets 320 units apart give 320 / 640 = 0.5 s.
		float duration = Vector3.Distance(p1, p2) / speed;
		float fixedTime = .4f;
		
		GameObject fx = gm.resourcePool.getNextObject("double fire ball purple");
		fx.placeIn(gm.bf.effectFolder, p1);
		// The fire ball plays for a fixed 0.4 s before the plasma ball leaves.
		yield return new WaitForSeconds(fixedTime);
		
		GameObject fxOut = gm.resourcePool.getNextObject("plasma ball");
		fxOut.placeIn(gm.bf.effectFolder, p1);
		// The tween and the following wait both use duration, so the particles stop just as the
		// ball arrives at p2.
		TweenPosition tweenPosIn = DCTweenPosition.Begin(fxOut, duration, p2);
		tweenPosIn.method = UITweener.Method.EaseIn;
		yield return new WaitForSeconds(duration);
		fxOut.GetComponent<ParticleSystem>().Stop(true);
		
		GameObject hitFx = gm.resourcePool.getNextObject("hit");
		hitFx.placeIn(gm.bf.effectFolder, p2);
		
		Hashtable damageData = gm.eventCenter.getDefaultDamageData(this._chessman, this, target);
		damageData["power"] = this.power;
		// The target's damage is awaited first, so the self damage lands only after the hit has
		// resolved.
		yield return StartCoroutine(target.takeDamage(this._chessman, damageData));
		
		Hashtable selfDamage = gm.eventCenter.getDefaultDamageData(this._chessman, this, this._chessman);
		selfDamage["power"] = this.self;
		yield return StartCoroutine(this._chessman.takeDamage(this._chessman, selfDamage));
	}
}
