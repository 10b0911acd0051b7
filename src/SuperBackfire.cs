/*
 * Backfire variant that fires when the event names a unit of its own camp, provided its own
 * chessman is alive. It plays a vortex, then an explosion at its chessman. It damages its own
 * chessman, then damages every other living unit on the board in rings spreading out from its
 * point. Every hit uses damage as "power", and the title and description show the same value.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SuperBackfire : Backfire {

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_super_backfire_title").Replace("{num}", damage.ToString());
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_super_backfire_desc").Replace("{num}", damage.ToString());
	}
	
	public override bool shouldExecuteEvent(GPEvent e) {
		// determine whether invoke this event or not. e is the incoming event
		if (_chessman.hp <= 0) {
			return false;
		}
		Chessman chessman = null;
		// An event without a "chessman" entry never triggers.
		if (e.data.Contains("chessman")) {
			chessman = e.data["chessman"] as Chessman;
		}
		// happen only if chessman is in it's camp.
		if (chessman != null && chessman.camp == _chessman.camp) {
			return true;
		}
		return false;
	}
	
	public override IEnumerator onReceiveEvent(GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;
		GameObject fx = gm.resourcePool.getNextObject("vortex tornado");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point, 0));
		yield return new WaitForSeconds(1);
		
		GameObject explosion = gm.resourcePool.getNextObject("hemi sphere");
		explosion.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		explosion.SetActive(false);
		explosion.SetActive(true);
		
		// self
		if (_chessman.hp > 0) {
			// Self damage is started on gm and not awaited, so the enemy phase begins 0.5 s later
			// while it may still be playing.
			gm.StartCoroutine(_chessman.takeDamage(_chessman, getDamageData(gm, _chessman)));
		}
		
		yield return new WaitForSeconds(0.5f);
		
		// enemy		
		List<Chessman> targets = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		targets = gm.bf.unitController.filterZeroHp(targets);
		targets.Remove(_chessman);
		Vector3 fromPoint = _chessman.point;
		// 排序，按序攻击
		targets.Sort(delegate(Chessman x, Chessman y) {
			Vector3 xv3 = x.point - fromPoint;
			float xdistance = xv3.sqrMagnitude;
			return xdistance.CompareTo((y.point - fromPoint).sqrMagnitude);
		});
		
		if (targets.Count > 0) {
			// Same ring timing as the kick-out in FinalTurnCountDown. Targets at distance 1 and
			// 1.41 are hit at once; distance 2 gives m = 2 and a 0.3 s wait; distance 4 gives m =
			// ceil(2.83) = 3 and another 0.3 s.
			float one = Vector3.Distance(Vector3.zero, new Vector3(1, 1));
			float maxDistance = one;
			int lastM = 1;
			for (int i = 0; i < targets.Count; i++) {
				// delay
				float d = Vector3.Distance(targets[i].point, fromPoint);
				if (d > maxDistance) {
					int m = Mathf.CeilToInt(d / one);
					maxDistance = one * m;
					yield return new WaitForSeconds(0.3f * (m - lastM));
					lastM = m;
				}
				gm.StartCoroutine(targets[i].takeDamage(_chessman, getDamageData(gm, targets[i])));
			}
			yield return new WaitForSeconds(0.6f);
		} else {
			// With no targets it waits 1 s instead of 0.6 s.
			yield return new WaitForSeconds(1);
		}
	}
	
	private Hashtable getDamageData(GamePlayManager gm, Chessman target) {
		Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
		damageData["power"] = damage;
		return damageData;
	}
	
}
