/*
 * When its own unit enters the battlefield with hp left, this component heals every unit of its
 * camp that has hp left by amount. Each healed unit gets a light effect and a heal number. amount
 * is read from the component data when the component is added. shouldExecuteEvent is not
 * overridden here; the event type, sender and hp are checked inside onReceiveEvent instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HealingWind : ChessmanComponent, IDidEnterBattlefield {

	float amount = 1f;

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender){
		// The base setup runs before _componentData.param is read.
		base.onAddToChessman(chessman, data, sender);
		if(_componentData.param != null){
			if(_componentData.param.ContainsKey("amount")){
				amount = float.Parse(_componentData.param["amount"]);
			}
		}
	}

	public override string getBattleTitle(){
		return DCLocalization.instance.Get("battleinfo_healing_wind_title").Replace("{num}", amount.ToString());
	}
	
	public override string getBattleDescription(){
		return DCLocalization.instance.Get("battleinfo_healing_wind_desc").Replace("{num}", amount.ToString());
	}
	
	public override IEnumerator onReceiveEvent (GPEvent e){
		Chessman target = e.sender as Chessman;
		// Any other event, or an event from another unit, skips the heal and just yields once.
		if(e.type == Type.DidEnterBattlefield && target == _chessman && _chessman.hp > 0f){
			yield return StartCoroutine(healFriends());
		}
		yield return null;
	}
	
	protected override void _activate(){
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.DidEnterBattlefield, this);
	}
	
	protected override void _deactivate(){
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.DidEnterBattlefield, this);
	}

	IEnumerator healFriends(){
		GamePlayManager gm = GamePlayManager.instance;
		// Units with zero or less hp are removed while iterating backwards, so each RemoveAt
		// leaves the unchecked entries in place.
		List<Chessman> friendList = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		for(int i = friendList.Count - 1; i >=0; --i){
			if(friendList[i].hp <= 0f){
				friendList.RemoveAt(i);
			}
		}
		
		if(friendList.Count > 0){
			// One pooled effect is fetched per unit to be healed and matched to it by index.
			List<GameObject> fxList = gm.resourcePool.getNextObject("circular light", friendList.Count);
			for(int i = 0; i < friendList.Count; ++i){
				fxList[i].placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(friendList[i].point, 0f));
			}

			yield return new WaitForSeconds(1f);

			// The effects stop after one second, before any hp changes.
			for(int i = 0; i < fxList.Count; ++i){
				fxList[i].GetComponent<ParticleSystem>().Stop();
			}

			for(int i = 0; i < friendList.Count; ++i){
				// hp is raised by amount and the number shows the same value. For example, 3 hp
				// with amount 1 becomes 4, labelled "1".
				friendList[i].hp += amount;
				GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
				number.transform.localPosition = gm.bf.pointToLocalPosition(friendList[i].point, 0f);;
				number.label.text = string.Format("{0}", amount);
				number.jump();
			}

		}
		yield return null;
	}

}
