/*
 * When its chessman enters the battlefield alive, it picks one nearby enemy that is alive, not
 * elite and of lower power. It kills that enemy outright by setting its hp to 0 and handing it to
 * the dead flow. Registration follows activation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class Trample : ChessmanComponent, IDidEnterBattlefield {
	#region ChessmanComponent implementation
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_trample_title");
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_trample_desc");
	}
	
	public override IEnumerator onReceiveEvent(GPEvent e) {
		Chessman c = e.sender as Chessman;
		// The event type is checked here as well, even though only DidEnterBattlefield is
		// registered.
		if (e.type == Type.DidEnterBattlefield &&
		    c == _chessman &&
		    _chessman.hp > 0) {
		    yield return StartCoroutine(trample(c));
		}
		yield return null;
	}
	
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.DidEnterBattlefield, this);
	}
	
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.DidEnterBattlefield, this);
	}
	#endregion

	private IEnumerator trample(Chessman attackingChessman) {
		GamePlayManager gm = GamePlayManager.instance;
		
		// Get list
		List<Chessman> enemyList = gm.bf.unitController.getNearEnemies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		// The loop walks backwards so that RemoveAt does not skip entries. Example: with this
		// chessman at power 3, an enemy of power 2 stays while enemies of power 3 or 4 are
		// dropped.
		for (int i=enemyList.Count-1;i>=0;--i) {
			if (enemyList[i].hp <= 0 ||
			    enemyList[i].cm.isElite() ||
			    enemyList[i].power >= _chessman.power) {
				enemyList.RemoveAt(i);
			}
		}
		// With no enemy eligible, nothing happens.
		if (enemyList.Count > 0) {
			yield return new WaitForSeconds(0.5f);
			Chessman target = enemyList[Random.Range(0, enemyList.Count)];
			GameObject fx = gm.resourcePool.getNextObject("flash fx");
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point, 0.0f));
			yield return new WaitForSeconds(0.5f);
			
			// Kill target
			Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
			// hp is set to 0 directly, which bypasses takeDamage. The default damage data still
			// goes to the dead flow alongside the target.
			target.hp = 0.0f;
			gm.deadFlow.addDeadChessman(target, damageData);
		}
		
		yield return null;
	}
}
