/*
 * Turns near enemies to this piece's side when the piece enters the battlefield alive. getTargets
 * draws up to `amount` distinct living, non-elite pieces at random from the near enemies. Each
 * target in turn gets a skull effect, a half-second pause and a "Charmed" component of type
 * BattleEnd with this piece as sender. Unit positions are posted after each target so listeners
 * see every change of side.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Charm : ChessmanComponent, IDidEnterBattlefield {
	
	/// <summary>
	/// Number of enemies charmed per entry; overridable through "amount", and int.Parse throws on
	/// non-numeric text.
	/// </summary>
	private int amount = 1;
	
	
	protected override void initParam(Dictionary<string, string> param) {
		if (param != null) {
			if (param.ContainsKey("amount")) {
				amount = int.Parse(param["amount"]);
			}
		}
	}
	
	
	public override bool canBeDispelled() {
		return true;
	}
	
	
	public override string getAddonIconName() {
		return null;
	}
	
	
	public override ChessmanComponent.Type getComponentType() {
		return ChessmanComponent.Type.DidEnterBattlefield;
	}
	
	
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_charm_title").Replace("{num}", amount.ToString());
	}
		
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_charm_desc").Replace("{num}", amount.ToString());
	}
	
	
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
	}


	public override IEnumerator onReceiveEvent(GPEvent e) {
		
		Chessman c = e.sender as Chessman;
		
		if (c == _chessman && _chessman.hp > 0) {
			List<Chessman> targets = getTargets();

			if (targets != null && targets.Count > 0) {
				for (int i = 0; i < targets.Count; i++) {
					var gm = GamePlayManager.instance;
					
					// fx
					GameObject fx = gm.resourcePool.getNextObject("skull resonance");
					fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(targets[i].point, 0));
					yield return new WaitForSeconds(0.5f);
					
					ChessmanComponentData data = new ChessmanComponentData();
					data.type = ChessmanComponent.Type.BattleEnd;
					data.name = "Charmed";
					// The added component flips the target's camp when it is attached and flips it
					// back when the battle ends.
					targets[i].addComponent(data, _chessman);
					
					gm.bf.unitController.postUnitPositionChange();
				}
			}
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
	
	
	private List<Chessman> getTargets() {
		GamePlayManager gm = GamePlayManager.instance;
		
		List<Chessman> targets = new List<Chessman>();
		
		List<Chessman> enemies = gm.bf.unitController.getNearEnemies(_chessman.camp, _chessman.point, 
			UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		
		// Returns null both when the query gives null and when no valid enemy remains; the caller
		// treats either as nothing to do.
		if (enemies == null) {
			return null;
		}
		
		for (int i = enemies.Count - 1; i >= 0; i--) {
			if (enemies[i].hp <= 0 || enemies[i].cm.isElite()) {
				enemies.RemoveAt(i);
			}
		}
		
		if (enemies.Count > 0) {
			for (int i = 0; i < amount; i++) {
				if (enemies.Count == 0) {
					break;
				}
				
				// Draws without replacement: each pick is removed from enemies. With amount 3 and
				// two candidates, two targets are returned.
				targets.Add(enemies[Random.Range(0, enemies.Count)]);
				enemies.Remove(targets[i]);
			}
			
			return targets;
		} else {
			return null;
		}
	}
}
