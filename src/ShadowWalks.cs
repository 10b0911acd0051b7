/*
 * When its chessman enters the battlefield alive, it plays a staggered effect over each living
 * ally, then gives all of those allies a one-turn stealth condition and moves them later in the
 * battle order. The event listener is registered on activation and removed on deactivation.
 * shouldExecuteEvent narrows the broadcast event down to this chessman's own entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShadowWalks : ChessmanComponent, IDidEnterBattlefield {

	#region ChessmanComponent implementation
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_shadow_walks_title");
	}
	
	public override string getBattleDescription() {
		DCLocalization localization = DCLocalization.instance;
		string stealth = localization.Get("battleinfo_stealth_oneturn_title");
		// The stealth title is put into the description wherever it has the {stealth_oneturn}
		// placeholder.
		return localization.Get("battleinfo_shadow_walks_desc").Replace("{stealth_oneturn}", stealth);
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
	
	public override bool shouldExecuteEvent(GPEvent e) {
		Chessman source = e.sender as Chessman;
		// A DidEnterBattlefield event from any other unit, or from this chessman once its hp is 0
		// or below, is ignored.
		return source == _chessman && _chessman.hp > 0;
	}
	
	public override IEnumerator onReceiveEvent(GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;
		
		List<Chessman> cList = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		cList = gm.bf.unitController.filterZeroHp(cList);
		// If no ally is alive, there are no effects, no conditions and no change to the order.
		if (cList == null || cList.Count == 0) {
			yield break;
		}
		
		// Show animation
		WaitForSeconds delay = new WaitForSeconds(0.2f);
		// Only the copy is shuffled, so cList keeps its order for the stealth and battle-order
		// steps.
		List<Chessman> effectTargets = new List<Chessman>(cList);
		effectTargets.shuffle();
		
		yield return delay;
		// There is one delay before the loop and one after each effect, so three allies take about
		// 0.8 seconds (4 × 0.2).
		for (int i=0;i<effectTargets.Count;++i) {
			GameObject bonk = gm.resourcePool.getNextObject("toon bonk").placeIn(gm.bf.effectFolder, effectTargets[i].transform.localPosition);
			yield return delay;
		}
		
		// Add stealth
		addStealth(cList);

		// This runs only after stealth has been added to every ally in the list.
		updateBattleOrder(gm, cList);
	}

	private void addStealth(List<Chessman> cList) {
		// Each condition is identified only by its name and records this chessman as its source.
		for (int i=0;i<cList.Count;++i) {
			ConditionData data = new ConditionData();
			data.name = "StealthOneTurn";
			
			cList[i].cm.addCondition(data, _chessman);
		}
	}

	private void updateBattleOrder(GamePlayManager gm, List<Chessman> cList) {
		gm.bf.unitController.shiftBattleOrderLate(cList);
	}
}
