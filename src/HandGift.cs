/*
 * When its own unit enters the battlefield with hp left, this component gives random gifts to up
 * to amount units held by the owning player. It takes them from the hand first and then from the
 * stack. Each gift is either a condition or a component, drawn at random from JSON string arrays
 * supplied as parameters. initParam keeps only the raw strings. getRandomCondition and
 * getRandomComponents convert them on their first call and reuse the cached lists afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HandGift : ChessmanComponent, IDidEnterBattlefield {

	/// <summary>
	/// These hold the raw JSON strings. They are null when the key is missing or parsing failed,
	/// and addGift treats null as having no entries of that kind.
	/// </summary>
	string[] conditionsString;
	string[] componentsString;
	/// <summary>
	/// These lists are filled lazily from the string arrays and then kept for the life of the
	/// component.
	/// </summary>
	List<ConditionData> conditions;
	List<ChessmanComponentData> components;

	/// <summary>
	/// Parameters can replace these localization keys, so the same class can show different texts.
	/// </summary>
	string battleTitleKey = "battleinfo_hand_gift_title";
	string battleDescKey = "battleinfo_hand_gift_desc";
	int amount = 1;
	
	protected override void initParam(Dictionary<string,string> param){
		if(param != null){
			if(param.ContainsKey("battleTitleKey")){
				battleTitleKey = param["battleTitleKey"];
			}
			if(param.ContainsKey("battleDescKey")){
				battleDescKey = param["battleDescKey"];
			}
			if(param.ContainsKey("amount")){
				amount = int.Parse(param["amount"]);
			}
			if(param.ContainsKey("conditions")){
				// A parse error logs the message and the raw text, then leaves the array null
				// instead of throwing.
				try{
					conditionsString = JsonFx.Json.JsonReader.Deserialize<string[]>(param["conditions"]);
				}catch(System.Exception e){
					Debug.LogError("[HandGift][initParam] Parsing conditions failed. " + e.Message);
					Debug.LogError(param["conditions"]);
					conditionsString = null;
				}
			}
			if(param.ContainsKey("components")){
				try{
					componentsString = JsonFx.Json.JsonReader.Deserialize<string[]>(param["components"]);
				}catch(System.Exception e){
					Debug.LogError("[HandGift][initParam] Parsing components failed. " + e.Message);
					Debug.LogError(param["components"]);
					componentsString = null;
				}
			}
		}
	}
	
	public override string getBattleTitle(){
		return DCLocalization.instance.Get(battleTitleKey).Replace("{num}", amount.ToString());
	}
	
	public override string getBattleDescription(){
		return DCLocalization.instance.Get(battleDescKey).Replace("{num}", amount.ToString());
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
		return target == _chessman && _chessman.hp > 0f;
	}

	public override IEnumerator onReceiveEvent (GPEvent e){
		GamePlayManager gm = GamePlayManager.instance;

		DCPlayer player = gm.getPlayer(_chessman.camp);
		
		// A single WaitForSeconds object is reused for both one-second waits.
		WaitForSeconds delay = new WaitForSeconds(1f);
		GameObject o = gm.resourcePool.getNextObject("smoke gift");
		o.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		
		yield return delay;

		int count = 0;
		// count limits both loops together, and null entries are skipped without being counted.
		// For example, amount 3 with two non-null hand entries gives two gifts in the hand and one
		// to the first non-null stack entry.
		for(int i = 0; i < player.hand.Count && count < amount; ++i){
			if(player.hand[i] != null){
				addGift(player.hand[i]);
				++count;
			}
		}
		
		for(int i = 0; i < player.stack.Count && count < amount; ++i){
			if(player.stack[i] != null){
				addGift(player.stack[i]);
				++count;
			}
		}
		

		yield return delay;

	}

	ConditionData getRandomCondition(){
		// The list is built only on the first call, converting each string in conditionsString
		// once.
		if(conditions == null){
			conditions = new List<ConditionData>(conditionsString.Length);
			for(int i = 0; i < conditionsString.Length; ++i){
				conditions.Add(JsonData<ConditionData>.convertFromJson(conditionsString[i]));
			}
		}
		// Random.Range with int arguments excludes its upper bound, so the index runs from 0 to
		// Count - 1.
		return conditions[Random.Range(0, conditions.Count)];
	}

	ChessmanComponentData getRandomComponents(){
		if(components == null){
			components = new List<ChessmanComponentData>(componentsString.Length);
			for(int i = 0; i < componentsString.Length; ++i){
				components.Add(JsonData<ChessmanComponentData>.convertFromJson(componentsString[i]));
			}
		}
		return components[Random.Range(0, components.Count)];
	}

	void addGift(Chessman c){
		// When both arrays are null nothing is given, but the calling loop still counts the unit.
		if(conditionsString == null && componentsString == null){
		}else if(conditionsString == null){
			c.addComponent(getRandomComponents(), _chessman);
		}else if(componentsString == null){
			c.cm.addCondition(getRandomCondition(), _chessman);
		}else{
			// The choice is weighted by entry counts. For example, 3 conditions and 1 component
			// give a condition 3 times in 4.
			int i = Random.Range(0, conditionsString.Length + componentsString.Length);
			if(i < conditionsString.Length){
				c.cm.addCondition(getRandomCondition(), _chessman);
			}else{
				c.addComponent(getRandomComponents(), _chessman);
			}
		}
	}
}
