/*
 * Resonance variant that targets every living unit of the opposing camp, not only those in the
 * combat area. It shuffles the targets and fires a faster plasma ball at each, 0.1 s apart,
 * waiting only for the last shot. Damage data for every target is built before any shot is fired,
 * each copy carrying power.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SuperResonance : Resonance {
	
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_super_resonance_title").Replace("{num}", power.ToString());
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_super_resonance_desc").Replace("{num}", power.ToString());
	}
	
	protected override List<Chessman> getAttackableList(GamePlayManager gm, Chessman attackingChessman) {
		// The opponent is taken from _chessman's camp rather than from attackingChessman; from
		// Resonance.onReceiveEvent both are the same chessman.
		DCPlayer.Camp opponent = gm.getPlayer(_chessman.camp).againstCamp;
		List<Chessman> all = gm.bf.unitController.getChessmanList(opponent, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if (all != null) {
			// Removing from the end keeps RemoveAt from skipping entries, and units with hp of
			// zero or less are dropped.
			for (int i = all.Count - 1; i >= 0; i--) {
				if (all[i].hp <= 0) {
					all.RemoveAt(i);
				}
			}
		}
		return all;
	}
	
	protected override IEnumerator attack(GamePlayManager gm, List<Chessman> enemies) {
		Vector3 startPosition = gm.bf.pointToLocalPosition(_chessman.point, 0);
		
		GameObject fx = gm.resourcePool.getNextObject("beam purple");
		fx.placeIn(gm.bf.effectFolder, startPosition);
		
		yield return new WaitForSeconds(0.5f);
		
		if (enemies != null && enemies.Count > 0) {
			
			for (int i = 0; i < enemies.Count; i++) {
				// Swaps each slot with a slot drawn from the whole list, which puts the targets in
				// random order.
				int r = UnityEngine.Random.Range(0, enemies.Count);
				Chessman tmp = enemies[i];
				enemies[i] = enemies[r];
				enemies[r] = tmp;
			}
			
			List<Vector3> endPositions = new List<Vector3>(enemies.Count);
			List<Hashtable> damageData = new List<Hashtable>(enemies.Count);
			for (int i = 0; i < enemies.Count; i++) {
				endPositions.Add(gm.bf.pointToLocalPosition(enemies[i].point, 0));
				Hashtable d = gm.eventCenter.getDefaultDamageData(_chessman, this, enemies[i]);
				d["power"] = power;
				damageData.Add(d);
			}
			
			WaitForSeconds delay = new WaitForSeconds(0.1f);
			// All shots but the last are started without waiting, 0.1 s apart. Example: with 4
			// enemies, shots start at 0, 0.1 and 0.2 s, and the fourth starts at 0.3 s and is
			// awaited. An earlier shot with a longer flight can still be in the air when attack
			// returns.
			for (int i = 0; i < enemies.Count - 1; i++) {
				StartCoroutine(shotTarget(gm, enemies[i], startPosition, endPositions[i], damageData[i]));
				yield return delay;
			}
			
			// 等最后一个
			int last = enemies.Count - 1;
			yield return StartCoroutine(shotTarget(gm, enemies[last], startPosition, endPositions[last], damageData[last]));
		}
		
		yield return null;
	}
	
	private IEnumerator shotTarget(GamePlayManager gm, Chessman target, Vector3 fromPosition, Vector3 toPosition, Hashtable damageData) {
		float speed = 720;
		// The ball flies at 720 units per second, for example 360 units takes 0.5 s.
		float duration = (Vector3.Distance(fromPosition, toPosition) / speed);
			
		GameObject fx = gm.resourcePool.getNextObject("plasma ball");
		fx.placeIn(gm.bf.effectFolder, fromPosition);
		DCTweenPosition.Begin(fx, duration, toPosition);
		yield return new WaitForSeconds(duration);
		
		fx.GetComponent<ParticleSystem>().Stop();
		
		GameObject hitFx = gm.resourcePool.getNextObject("hit");
		hitFx.placeIn(gm.bf.effectFolder, toPosition);
		
		yield return StartCoroutine(target.takeDamage(_chessman, damageData));
	}
}
