/*
 * When its own chessman enters the battlefield alive, this component kills one random nearby
 * enemy. The enemy must be alive, not elite, and have strictly higher power than the owner.
 * _activate and _deactivate add and remove the DidEnterBattlefield registration that feeds
 * onReceiveEvent. That handler starts the hunt coroutine, which filters candidates, plays a flash
 * effect on the chosen one and hands it to the dead flow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hunt : ChessmanComponent, IDidEnterBattlefield {

	#region implement IAddon
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
	}
	#endregion

	#region implement Command
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_hunt_title");
	}
	public override string getBattleDescription() {		
		return DCLocalization.instance.Get("battleinfo_hunt_desc");
	}
	#endregion
	#region implement GPComponent
	public override IEnumerator onReceiveEvent(GPEvent e) {
		Chessman c = e.sender as Chessman;
		// Only the owner's own entry event triggers the hunt, and only while the owner is still
		// alive.
		if (e.type == Type.DidEnterBattlefield && c == _chessman && _chessman.hp > 0) {
			yield return StartCoroutine(hunt(_chessman));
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

	private IEnumerator hunt(Chessman attackingChessman) {
		GamePlayManager gm = GamePlayManager.instance;
		List<Chessman> enemyList = gm.bf.unitController.getNearEnemies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

		// filt
		for (int i = enemyList.Count - 1; i >= 0; i--) {
			// The loop runs backwards so RemoveAt does not shift entries still to be checked.
			// Equal power is dropped too: an owner of power 3 can hunt power 4 or more, but not 3.
			if (enemyList[i].hp <= 0 || enemyList[i].cm.isElite() || enemyList[i].power <= _chessman.power) {
				enemyList.RemoveAt(i);
			}
		}

		if (enemyList.Count > 0) {
			yield return new WaitForSeconds(0.5f);

			// The int overload of Random.Range excludes the upper bound, so every index from 0 to
			// Count-1 can be picked.
			Chessman target = enemyList[Random.Range(0, enemyList.Count)];
			GameObject fx = gm.resourcePool.getNextObject("flash fx");
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));

			yield return new WaitForSeconds(0.5f);

			Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
			// Hp is zeroed directly rather than through takeDamage. The damage data built above
			// goes with the target into the dead flow.
			target.hp = 0;
			gm.deadFlow.addDeadChessman(target, damageData);
		}

		yield return null;
	}
}
