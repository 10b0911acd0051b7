/*
 * At battle start, while its chessman is alive, stuns every living unit at the ImmuneLeaderSkill
 * filter level, then damages its own chessman. No camp filter is applied, so allies and the
 * chessman itself are stunned too. The timing is a ring effect, 1 s, the stuns, 1 s, then the self
 * damage.
 */
using JsonFx.Json;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 沉睡大地:大地開始震動,讓大家現形後再損自己一些血
public class SleepingEarth : ChessmanComponent, IBattleStart {
	/// <summary>
	/// Power of the damage this chessman deals to itself, 1 by default and replaced by the "self"
	/// parameter.
	/// </summary>
	private float self = 1f;
	
	public SleepingEarth() {}
	
	public override string getBattleTitle(){
		return DCLocalization.instance.Get("battleinfo_sleeping_earth_title");
	}
	
	public override string getBattleDescription(){
		return DCLocalization.instance.Get("battleinfo_sleeping_earth_desc").Replace("{num}", self.ToString());
	}
	
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender){
		base.onAddToChessman(chessman, data, sender);
		
		if(_componentData.param != null && _componentData.param.ContainsKey("self")){
			self = float.Parse(_componentData.param["self"]);
		}
	}
	
	protected override void _activate(){
		var gm = GamePlayManager.instance;
		
		gm.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
	}
	
	protected override void _deactivate(){
		var gm = GamePlayManager.instance;
		
		gm.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
	}

	public override IEnumerator onReceiveEvent(GPEvent e){
		if(_chessman.hp > 0){
			var gm = GamePlayManager.instance;
			
			var units = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
			
			if(units != null){
				// Dead units are removed walking backwards so RemoveAt does not skip entries.
				for(int i=units.Count-1 ; i>=0 ; --i){
					if(units[i].hp <= 0){
						units.RemoveAt(i);
					}
				}
				
				if(units.Count > 0){
					yield return StartCoroutine(performEffect(gm, units));
				}
			}
		}
		
		yield return null;
	}
	
	private IEnumerator performEffect(GamePlayManager gm, List<Chessman> units){
		// A single ConditionData instance is passed to every addCondition call.
		var stunnedData = new ConditionData();
		stunnedData.name = "Stunned";
		
		var wait = new WaitForSeconds(1.0f);
		
		var fx = gm.resourcePool.getNextObject("magical ring");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
		
		yield return wait;
		
		for(int i=0 ; i<units.Count ; ++i){
			units[i].cm.addCondition(stunnedData, _chessman);
		}
		
		yield return wait;
		
		// The same chessman is both source and target of this damage, with power set to self.
		var damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, _chessman);
		damageData["power"] = self;
		yield return StartCoroutine(_chessman.takeDamage(null, damageData));
	}
}
