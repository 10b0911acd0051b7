/*
 * When its own unit enters the battlefield with hp left, this component plays its attack animation
 * and then sweeps the cross-shaped range around the container's point, nearest cells first. Each
 * cell gets a hit effect. Each living same-camp unit found on a cell gets a Shield condition whose
 * time is shield. Every time the distance grows, the sweep pauses 0.4 seconds, so it spreads
 * outward in steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HolyLightProtection : ChessmanComponent, IDidEnterBattlefield {

	int shield = 2;

	protected override void initParam (Dictionary<string,string> param){
		// The shield value replaces the default of 2 only when the key is present.
		if(param.ContainsKey("shield")){
			shield = int.Parse(param["shield"]);
		}
	}

	public override string getBattleTitle(){
		return DCLocalization.instance.Get("battleinfo_holy_light_protection_title").Replace("{num}", shield.ToString());
	}

	public override string getBattleDescription(){
		DCLocalization loc = DCLocalization.instance;
		string shieldStr = loc.Get("battleinfo_shield_title");
		shieldStr = shieldStr.Replace("{num}", shield.ToString());
		return loc.Get("battleinfo_holy_light_protection_desc").Replace("{shield}", shieldStr);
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
		WaitForSeconds delay = new WaitForSeconds(0.4f);
		GamePlayManager gm = GamePlayManager.instance;
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));	
		
		// The range is centred on _componentContainer.point, while sorting and pause distances are
		// measured from _chessman.point.
		List<Vector3> points = gm.bf.getSpecialRangePoints(_componentContainer.point, Battlefield.SpecialAddonRange.Cross);
		points.Sort((Vector3 x, Vector3 y) => {return Vector3.Distance(_chessman.point, x).CompareTo(Vector3.Distance(_chessman.point, y));});

		// The -1 start forces a pause before the first cell, and each larger distance after that
		// adds another 0.4-second pause.
		float minDistance = -1f;
		for(int i = 0; i < points.Count; ++i){
			float d = Vector3.Distance(_chessman.point, points[i]);
			if(d > minDistance){
				minDistance = d;
				yield return delay;
			}
			Vector3 localPosition = gm.bf.pointToLocalPosition(points[i], 0f);
			GameObject fx = gm.resourcePool.getNextObject("hit misc c");
			fx.placeIn(gm.bf.effectFolder, localPosition);
			
			Chessman c;
			// A unit is found only at the ImmuneLeaderSkill filter level, and it must also be
			// alive and share this unit's camp to be shielded.
			if(gm.bf.unitController.tryGetChessman(points[i], out c, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill)){
				if(c.hp > 0f && c.camp == _chessman.camp){
					GameObject gift = gm.resourcePool.getNextObject("pick up diamond");
					gift.placeIn(gm.bf.effectFolder, c.transform.localPosition);
					
					ConditionData shieldData = new ConditionData();
					shieldData.name = "Shield";
					shieldData.param = new Dictionary<string, string>();
					// The shield value is stored as the time entry, so shield 2 gives time "2".
					shieldData.param["time"] = shield.ToString();
					c.cm.addCondition(shieldData, _chessman);
				}
			}
		}
		
		// The sprite is reverted and depth reset over 0.2 seconds, followed by one more 0.4-second
		// wait.
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
		
		yield return delay;
	}
}
