/*
 * At battle start, while its chessman is alive, shoots an arrow at one random living enemy and
 * damages it with the power multiplier. The attack animation starts without being awaited. The
 * arrow leaves after a fixed 0.4667 s, flies at 960 units per second, and damage is applied once
 * it arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 偷襲:對場上敵方射箭
public class SneakAttack : ChessmanComponent, IBattleStart {
	/// <summary>
	/// Damage multiplier, 1 by default and replaced by the "power" parameter.
	/// </summary>
	private float power = 1f;
	
	public SneakAttack() {}
	
	/// <summary>
	/// Unlike SickParty there is no flag here: this component can be dispelled whenever asked.
	/// </summary>
	public override bool canBeDispelled(){
		return true;
	}
	
	public override string getAddonIconName (){
		return null;
	}
	
	public override ChessmanComponent.Type getComponentType (){
		return ChessmanComponent.Type.BattleStart;
	}

	public override string getBattleTitle(){
		return DCLocalization.instance.Get("battleinfo_sneak_attack_title").Replace("{num}", power.ToString());
	}
	
	public override string getBattleDescription(){
		return DCLocalization.instance.Get("battleinfo_sneak_attack_desc").Replace("{num}", power.ToString());
	}
	
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender){
		base.onAddToChessman(chessman, data, sender);
		
		if(_componentData.param != null && _componentData.param.ContainsKey("power")){
			power = float.Parse(_componentData.param["power"]);
		}
	}

	public override IEnumerator onReceiveEvent(GPEvent e){
		if(_chessman.hp > 0){
			var target = getTarget();
			if(target != null){
				var gm = GamePlayManager.instance;
				yield return StartCoroutine(performAnimation(gm, target));
			}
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
	
	private Chessman getTarget(){
		var gm = GamePlayManager.instance;
		
		// The enemies are those of the camp opposing this chessman's player, at the
		// ImmuneLeaderSkill filter level.
		var enemies = gm.bf.unitController.getChessmanList(gm.getPlayer(_chessman.camp).againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if(enemies == null){
			return null;
		}
		
		// Dead enemies are removed walking backwards, and one survivor is picked uniformly at
		// random.
		for(int i=enemies.Count-1 ; i>=0 ; --i){
			if(enemies[i].hp <= 0){
				enemies.RemoveAt(i);
			}
		}
		
		if(enemies.Count > 0){
			return enemies[UnityEngine.Random.Range(0, enemies.Count)];
		}else{
			return null;
		}
	}
	
	private IEnumerator performAnimation(GamePlayManager gm, Chessman target){
		var fromPosition = gm.bf.pointToLocalPosition(_chessman.point);
		var toPosition = gm.bf.pointToLocalPosition(target.point);
		
		_chessman.attackingDepth();
		
		var offset = _chessman.offsetPointToOffsetVector(fromPosition, toPosition);
		// This call is not yielded, so the animation runs while the fixed delay below counts down.
		_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(offset), null, true);
		
		float speed = 960;
		
		yield return new WaitForSeconds(0.4667f);
		
		// Flight time scales with distance: 480 units at 960 per second gives 0.5 s.
		var duration = Vector3.Distance(fromPosition, toPosition) / speed;
		
		var effectObj = gm.resourcePool.getNextObject("arrow");
		effectObj.placeIn(gm.bf.effectFolder, fromPosition);
		
		// Atan2 of the flight vector, converted to degrees, turns the arrow to face its target.
		// Straight up gives 90 degrees, straight left gives 180.
		var rad = Mathf.Atan2(toPosition.y - fromPosition.y, toPosition.x - fromPosition.x);
		effectObj.transform.localRotation = Quaternion.Euler(0, 0, rad * Mathf.Rad2Deg);
		
		DCTweenPosition.Begin(effectObj, duration, toPosition);
		
		yield return new WaitForSeconds(duration);
		
		NGUITools.SetActiveSelf(effectObj, false);
		
		var damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
		damageData["power"] = power;
		
		var hit = gm.resourcePool.getNextObject("hit");
		hit.placeIn(gm.bf.effectFolder, toPosition);
		
		// Unlike Purgatory, the attacking chessman is passed as the damage source.
		yield return StartCoroutine(target.takeDamage(_chessman, damageData));
	}
}
