/*
 * When its own unit enters the battlefield with hp left, this component plays an effect and then
 * gives a condition to each ally of the same camp. The allies come from getChessmanList at the
 * ImmuneLeaderSkill filter level, minus units at zero hp and minus the caster. Allies that
 * isKeyTarget picks get a Shield; the others get AbsoluteProtection carrying the damage value.
 * _activate and _deactivate add and remove the DidEnterBattlefield listener, and
 * shouldExecuteEvent narrows the event to this unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GivePartyCard : ChessmanComponent, IDidEnterBattlefield {

	/// <summary>
	/// Both values default to 1. Each is replaced only when its key is present in the parameters.
	/// </summary>
	float damage = 1f;
	float shield = 1f;

	protected override void initParam(Dictionary<string,string> param){
		if(param != null){
			if(param.ContainsKey("damage")){
				// float.Parse throws a FormatException if the value is not a number.
				damage = float.Parse(param["damage"]);
			}
			if(param.ContainsKey("shield")){
				shield = float.Parse(param["shield"]);
			}
		}
	}
	
	public override string getBattleTitle(){
		return DCLocalization.instance.Get("battleinfo_give_party_card_title").Replace("{num}", damage.ToString());
	}

	public override string getBattleDescription(){
		DCLocalization loc = DCLocalization.instance;
		string damageStr = loc.Get("battleinfo_party_card_title");
		damageStr = damageStr.Replace("{num}", damage.ToString());
		string shieldStr = loc.Get("battleinfo_shield_title").Replace("{num}", shield.ToString());
		return loc.Get("battleinfo_give_party_card_desc").Replace("{party_card}", damageStr).Replace("{shield}", shieldStr);
	}

	protected override void _activate(){
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.DidEnterBattlefield, this);
	}

	protected override void _deactivate(){
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.DidEnterBattlefield, this);
	}

	public override bool shouldExecuteEvent(GPEvent e){
		Chessman target = e.sender as Chessman;
		// Only an event sent by this component's own unit starts onReceiveEvent, and only while
		// that unit still has hp.
		return target == _chessman && _chessman.hp > 0f;
	}

	public override IEnumerator onReceiveEvent(GPEvent e){
		GamePlayManager gm = GamePlayManager.instance;
		
		// The list is first narrowed by filter level and then stripped of zero-hp units. A null
		// result ends the coroutine before any animation plays.
		List<Chessman> allies = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		allies = gm.bf.unitController.filterZeroHp(allies);
		if(allies == null){
			yield break;
		}

		// The whole animation finishes before any condition is handed out.
		yield return StartCoroutine(performAnimation(gm));

		// The caster is removed so it never receives its own gift.
		allies.Remove(_chessman);
		for(int i = 0; i < allies.Count; ++i){
			ConditionData c = new ConditionData();
			// A key target gets a Shield whose time is the shield value, so shield 1 gives time
			// "1". Every other ally gets AbsoluteProtection with the damage value.
			if(isKeyTarget(allies[i])){
				c.name = "Shield";
				c.param = new Dictionary<string, string>();
				c.param["time"] = shield.ToString();
			}else{
				c.name = "AbsoluteProtection";
				c.param = new Dictionary<string, string>();
				c.param["isForRainyKeelung"] = "true";
				c.param["damage"] = damage.ToString();
			}
			allies[i].cm.addCondition(c, _chessman);
		}
		
		yield return new WaitForSeconds(0.5f);
	}

		IEnumerator performAnimation(GamePlayManager gm)
		{
			// The pooled effect is parented to the battlefield effect folder and reset to unit
			// scale at the world origin before its animation runs.
			GameObject o = gm.resourcePool.getNextObject("dungeon utl keelung");
			o.transform.parent = gm.bf.effectFolder;
			o.transform.localScale = Vector3.one;
			o.transform.position = Vector3.zero;
			
	
			DungeonUltKeelung ult = o.GetComponent<DungeonUltKeelung>();
			yield return ult.performAnimation(true);
	}
	
	/// <summary>
	/// Returns true as soon as any ILeaveBattlefield component on the unit is a LoseMoraleOnLeave.
	/// A null or empty component list returns false.
	/// </summary>
	bool isKeyTarget(Chessman c){
		List<ILeaveBattlefield> ls = c.getComponents<ILeaveBattlefield>();
		if(ls == null || ls.Count == 0){
			return false;
		}
		for(int i = 0; i < ls.Count; ++i){
			if(ls[i] is LoseMoraleOnLeave){
				return true;
			}
		}
		return false;
	}

}
