/*
 * Gives its own chessman one random condition at battle start, provided the chessman is alive. The
 * pool of conditions comes from the "capabilities" parameter, parsed when the component is added.
 * That parameter is a JSON array of strings, and each string is itself JSON converted to a
 * ConditionData. The battle-start flow shows an alert mark for 1 s, then a second effect, waits
 * 0.5 s and applies the chosen condition.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// 科學的發明:要是能有一件黑科技 把大家都
public class ScienceInvention : ChessmanComponent, IBattleStart {
	
	/// <summary>
	/// Parsed condition pool. It stays null when the parameter is missing, the array is empty, or
	/// parsing throws.
	/// </summary>
	private ConditionData[] conditions;
	
	public ScienceInvention() {}
	
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender){
		base.onAddToChessman(chessman, data, sender);
		
		if(_componentData.param != null && _componentData.param.ContainsKey("capabilities")){
			string[] jsonCond = null;
			try{
				jsonCond = JsonFx.Json.JsonReader.Deserialize<string[]>(_componentData.param["capabilities"]);
				
				if(jsonCond != null && jsonCond.Length > 0){
					conditions = new ConditionData[jsonCond.Length];
					
					for(int i=0 ; i<jsonCond.Length ; ++i){
						conditions[i] = JsonData<ConditionData>.convertFromJson(jsonCond[i]);
					}
				}
			}catch(Exception e){
				Debug.LogError("[ScienceInvention][onAdd] Parsing capabilities failed. "+e.Message);
				Debug.LogError(_componentData.param["capabilities"]);
				jsonCond = null;
			}
		}
	}
	
	public override string getBattleTitle(){
		return DCLocalization.instance.Get("battleinfo_science_invention_title");
	}
	
	public override string getBattleDescription(){
		return DCLocalization.instance.Get("battleinfo_science_invention_desc");
	}
	
	public override string getAddonIconName(){
		return null;
	}

	public override IEnumerator onReceiveEvent(GPEvent e){
		// The event type and alive check are done here rather than in shouldExecuteEvent.
		if(e.type == ChessmanComponent.Type.BattleStart && _chessman.hp > 0){
			yield return StartCoroutine(addRandomCondition(_chessman));
		}
		
		yield return null;
	}
	
	protected override void _activate(){
		var gm = GamePlayManager.instance;
		
		gm.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
	}
	
	protected override void _deactivate(){
		var gm = GamePlayManager.instance;
		
		gm.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
	}
	
	private IEnumerator addRandomCondition(Chessman chessman){
		if(chessman != null){
			var gm = GamePlayManager.instance;
			var pool = gm.resourcePool;
			
			var exclamation = pool.getNextObject("alert");
			// The alert sits 32 units right and up from the chessman.
			exclamation.placeIn(gm.bf.effectFolder, chessman.transform.localPosition + new Vector3(32, 32));
			exclamation.GetComponent<Animation>().Play("alert");
			
			yield return new WaitForSeconds(1);
			
			NGUITools.SetActiveSelf(exclamation, false);
			
			var fx = pool.getNextObject("firework blue");
			fx.placeIn(gm.bf.effectFolder, chessman.transform.localPosition);
			
			yield return new WaitForSeconds(0.5f);
			
			// Random.Range with int bounds excludes the upper bound, so every index from 0 to
			// Length-1 can be chosen. The condition's source is the component's own chessman.
			var cond = conditions[UnityEngine.Random.Range(0, conditions.Length)];
			chessman.cm.addCondition(cond, _chessman);
		}
		yield return null;
	}
}
