/*
 * When a leader skill event names a chessman of the container's camp and this component's chessman
 * has hp above zero, flashes at its chessman. After 0.5 s it clears that chessman's components and
 * conditions, then waits another 0.5 s.
 */
using System;
using UnityEngine;
using System.Collections;

public class UnstablePower : ChessmanComponent, IOnLeaderSkill {
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_unstable_power_title");
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_unstable_power_desc");
	}
	
	public override string getAddonIconName() {
		return null;
	}
	
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.OnLeaderSkill, this);
	}

	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.OnLeaderSkill, this);
	}
	
	public override bool shouldExecuteEvent(GPEvent e) {
		Chessman c = e.data["chessman"] as Chessman;
		// The camp is compared with _componentContainer.camp, not with _chessman.camp.
		if (c != null && c.camp == _componentContainer.camp && _chessman.hp > 0) {
			return true;
		}
		return false;
	}
	
	public override IEnumerator onReceiveEvent(GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;
		Chessman c = _chessman;
		
		WaitForSeconds wait = new WaitForSeconds(0.5f);
		
		GameObject fx = gm.resourcePool.getNextObject("flash");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(c.point, 0));
		
		yield return wait;
		
		c.clearComponents(false);
		c.cm.clearConditions(false);
		
		yield return wait;
	}
}
