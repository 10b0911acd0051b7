/*
 * Reacts to leader skill events while its chessman's hp is not zero. It plays a beam at its own
 * point, then fires one plasma ball at a random target and deals damage carrying power as the
 * "power" value. The default targets are the units in the combat area that belong to the camp
 * opposing the attacker's player. getAttackableList and attack are virtual, so subclasses change
 * target choice and delivery while reusing this event flow. power defaults to 1 and is set by the
 * "power" param.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Resonance : ChessmanComponent, IOnLeaderSkill {
	
	protected float power = 1;
	
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
		if (_componentData.param != null && _componentData.param.ContainsKey("power")) {
			this.power = float.Parse(_componentData.param["power"]);
		}
	}
	
	public override string getBattleTitle() {
		// {num} shows power, for example "1" at the default.
		return DCLocalization.instance.Get("battleinfo_resonance_title").Replace("{num}", power.ToString());
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_resonance_desc").Replace("{num}", power.ToString());
	}
	
	public override string getAddonIconName() {
		return null;
	}
	
	public override IEnumerator onReceiveEvent(GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;
		// Only a chessman whose hp is not exactly zero attacks.
		if (e.type == ChessmanComponent.Type.OnLeaderSkill && _chessman.hp != 0) {
			List<Chessman> attackableList = getAttackableList(gm, _chessman);
			yield return StartCoroutine(attack(gm, attackableList));
		}
		yield return null;
	}
	
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.OnLeaderSkill, this);
	}
	
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.OnLeaderSkill, this);
	}
	
	protected virtual List<Chessman> getAttackableList(GamePlayManager gm, Chessman attackingChessman) {
		return gm.bf.unitController.getUnitsInCombatArea(attackingChessman, gm.getPlayer(attackingChessman.camp).againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
	}
	
	protected virtual IEnumerator attack(GamePlayManager gm, List<Chessman> enemies) {
		Vector3 startPosition = gm.bf.pointToLocalPosition(_chessman.point, 0);
		
		GameObject fx = gm.resourcePool.getNextObject("beam purple");
		fx.placeIn(gm.bf.effectFolder, startPosition);
		
		yield return new WaitForSeconds(0.5f);
		
		if (enemies != null && enemies.Count > 0) {
			// The upper bound of the int Random.Range is exclusive, so any index from 0 to Count-1
			// can be picked.
			Chessman target = enemies[UnityEngine.Random.Range(0, enemies.Count)];
			Vector3 endPosition = gm.bf.pointToLocalPosition(target.point, 0);
			GameObject ball = gm.resourcePool.getNextObject("plasma ball");
			ball.placeIn(gm.bf.effectFolder, startPosition);
			float speed = 550;
			// The ball flies at 550 units per second, for example 275 units takes 0.5 s. The wait
			// equals the tween time, so the hit effect and the damage come as the ball arrives.
			float duration = (Vector3.Distance(startPosition, endPosition) / speed);
			DCTweenPosition.Begin(ball, duration, endPosition);
			yield return new WaitForSeconds(duration);
			// The true argument stops the ball's child particle systems as well.
			ball.GetComponent<ParticleSystem>().Stop(true);
			
			GameObject hitFx = gm.resourcePool.getNextObject("hit");
			hitFx.placeIn(gm.bf.effectFolder, endPosition);
			
			Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
			// Replaces the default damage data's "power" with this component's power.
			damageData["power"] = power;
			
			yield return StartCoroutine(target.takeDamage(_chessman, damageData));
		}
		
		yield return null;
	}
}
