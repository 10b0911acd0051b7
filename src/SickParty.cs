/*
 * At battle start, while its chessman is alive, gives each living enemy unit one random condition,
 * visiting them in shuffled order 0.5 s apart. The condition pool comes from the "capabilities"
 * parameter: initParam only splits out the JSON strings, and getRandomCondition converts them to
 * ConditionData on first use and caches the result. The "eternal" flag makes the component
 * undispellable and adds a no-dispel note to its description.
 */
using UnityEngine;
using JsonFx.Json;
using System;
using System.Collections;
using System.Collections.Generic;

// 病痛遊會:為己方官員敵方帶來 x 狀態
public class SickParty : ChessmanComponent, IBattleStart {
	/// <summary>
	/// Raw JSON strings, one per condition, from the parameter.
	/// </summary>
	private string[] capabilities;
	/// <summary>
	/// Lazily built from capabilities, and reused for every later pick.
	/// </summary>
	private List<ConditionData> conditions;
	
	private bool eternal;
	
	public SickParty() {}

	protected override void initParam(Dictionary<string, string> param){
		if(param != null){
			if(param.ContainsKey("eternal")){
				eternal = bool.Parse(param["eternal"]);
			}
			
			if(param.ContainsKey("capabilities")){
				try{
					capabilities = JsonReader.Deserialize<string[]>(param["capabilities"]);
				}catch(Exception e){
					Debug.LogError("[SickParty][initParam] Parsing capabilities failed. "+e.Message);
					Debug.LogError(param["capabilities"]);
					capabilities = null;
				}
			}
		}
	}

	/// <summary>
	/// Only a non-eternal component can be dispelled.
	/// </summary>
	public override bool canBeDispelled(){
		return !eternal;
	}

	public override string getBattleTitle(){
		if(eternal){
			return DCLocalization.instance.Get("battleinfo_sick_party_eternal_title");
		}else{
			return DCLocalization.instance.Get("battleinfo_sick_party_title");
		}
	}
	
	public override string getBattleDescription (){
		var loc = DCLocalization.instance;
		
		if(eternal){
			return loc.Get("battleinfo_sick_party_desc") + loc.Get("battleinfo_no_dispel");
		}else{
			return loc.Get("battleinfo_sick_party_desc");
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
	
	public override bool shouldExecuteEvent(GPEvent e){
		return _chessman.hp > 0;
	}
	
	public override IEnumerator onReceiveEvent(GPEvent e){
		var gm = GamePlayManager.instance;
		
		// The enemy camp is the opposing camp of the player that owns the component container's
		// camp.
		var enemyCamp = gm.getPlayer(_componentContainer.camp).againstCamp;
		var enemies = gm.bf.unitController.getChessmanList(enemyCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		enemies = gm.bf.unitController.filterZeroHp(enemies);
		
		if(enemies == null || enemies.Count <= 0) yield break;
		
		yield return StartCoroutine(perform(gm, enemies));
	}
	
	private IEnumerator perform(GamePlayManager gm, List<Chessman> targets){
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));
		
		var fx = gm.resourcePool.getNextObject("disruptive force");
		fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		
		var wait = new WaitForSeconds(0.5f);
		// An in-place Fisher-Yates shuffle merged with the loop. Each step swaps slot i with a
		// random slot from 0 to i and then handles the unit now at i. With 3 targets, slot 2 is
		// drawn from all three, then slot 1 from the first two. The caller's list order is
		// changed.
		for(int i=targets.Count-1 ; i>=0 ; --i){
			// 先打亂順序
			int r = UnityEngine.Random.Range(0, i+1);
			var temp = targets[i];
			targets[i] = targets[r];
			targets[r] = temp;
			
			var c = targets[i];
			var skull = gm.resourcePool.getNextObject("skull resonance");
			skull.placeIn(gm.bf.effectFolder, c.transform.localPosition);
			
			// The skull effect plays for 0.5 s before its condition lands.
			yield return wait;
			
			var cond = getRandomCondition();
			c.cm.addCondition(cond, _chessman);
		}
		
		fx.GetComponent<ParticleSystem>().Stop();
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
		yield return new WaitForSeconds(0.21f);
	}
	
	private ConditionData getRandomCondition(){
		if(conditions == null){
			// Conversion runs only on the first call. Later calls draw from the cached list.
			conditions = new List<ConditionData>(capabilities.Length);
			for(int i=0 ; i<capabilities.Length ; ++i){
				conditions.Add(JsonData<ConditionData>.convertFromJson(capabilities[i]));
			}
		}
		
		return conditions[UnityEngine.Random.Range(0, conditions.Count)];
	}
}
