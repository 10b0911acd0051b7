/*
 * This unit-enter listener buffs goblin allies. For each target that passes checkTarget, perform
 * plays this unit's attack animation and a series of effects, then gives the target ExtraPower and
 * FirstAttack conditions. Settings are read from the component data when the component is added to
 * a unit. The eternal flag makes the component undispellable and switches the title and
 * description text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoblinSavior : UnitEnterListener {

	bool eternal = false;
	float additionPower = 1f;
	
	/// <summary>
	/// An eternal instance reports that it cannot be dispelled.
	/// </summary>
	public override bool canBeDispelled(){
		return !eternal;
	}
	
	public override void onAddToChessman (Chessman chessman, object data, IAddonSender sender){
		// The base setup runs before _componentData.param is read here.
		base.onAddToChessman (chessman, data, sender);
		if(_componentData.param != null){
			if(_componentData.param.ContainsKey("eternal")){
				// bool.Parse accepts only "true" or "false", ignoring case, and throws on anything
				// else.
				eternal = bool.Parse(_componentData.param["eternal"]);
			}
			if(_componentData.param.ContainsKey("additionPower")){
				additionPower = float.Parse(_componentData.param["additionPower"]);
			}
		}
	}

	public override string getBattleTitle(){
		if(eternal){
			return DCLocalization.instance.Get("battleinfo_goblin_savior_eternal_title").Replace("{num}", additionPower.ToString());
		}
		return DCLocalization.instance.Get("battleinfo_goblin_savior_title").Replace("{num}", additionPower.ToString());
	}
	
	public override string getBattleDescription(){
		DCLocalization loc = DCLocalization.instance;
		string tag = string.Format(loc.Get("tag_format"), loc.Get("tag_goblin"));
		string s = loc.Get("battleinfo_goblin_savior_desc").Replace("{num}", additionPower.ToString()).Replace("{tag_goblin}", tag);
		// An eternal instance appends the no-dispel line to its description.
		if(eternal){
			return s + loc.Get("battleinfo_no_dispel");
		}
		return s;
	}

	/// <summary>
	/// A target qualifies only if it is alive, is not an enemy of this unit, is at or below the
	/// ImmuneLeaderSkill filter level, and carries tag_goblin.
	/// </summary>
	protected override bool checkTarget(Chessman target){
		if(target.hp <= 0f){
			return false;
		}
		if(_chessman.isEnemy(target)){
			return false;
		}
		// Filter levels are compared as integers, so any level numbered above ImmuneLeaderSkill is
		// rejected.
		if(target.cm.getCapabilityFilterLevel() > (int)UnitController.CapabilityFilterLevel.ImmuneLeaderSkill){
			return false;
		}
		if(!target.hasTag("tag_goblin")){
			return false;
		}
		return true;
	}
	
	protected override IEnumerator perform (GamePlayManager gm, Chessman target){
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));	
		
		GameObject fx = gm.resourcePool.getNextObject("power aura");
		fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		yield return new WaitForSeconds(0.5f);
		
		ConditionData extraPower = new ConditionData();
		extraPower.name = "ExtraPower";
		extraPower.param = new Dictionary<string, string>();
		extraPower.param["additionPower"] = additionPower.ToString();
		
		// FirstAttack is added with no parameters.
		ConditionData firstAttack = new ConditionData();
		firstAttack.name = "FirstAttack";
		
		GameObject targetFx = gm.resourcePool.getNextObject("ground impact");
		targetFx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point, 0f));
		yield return new WaitForSeconds(0.5f);
		
		GameObject fx2 = gm.resourcePool.getNextObject("firework blue");
		fx2.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point, 0f));
		yield return new WaitForSeconds(0.5f);
		
		// Both conditions land after three half-second waits that follow the attack animation,
		// about 1.5 seconds in total.
		target.cm.addCondition(extraPower, _chessman);
		target.cm.addCondition(firstAttack, _chessman);

		// The aura is stopped and the sprite is reverted over 0.2 seconds. The 0.21-second wait
		// lets that revert finish before perform returns.
		fx.GetComponent<ParticleSystem>().Stop();
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);

		yield return new WaitForSeconds(0.21f);
	}

}
