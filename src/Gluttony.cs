/*
 * This is a tagged damage action. perform first hits the target with the configured damage, but
 * only if the target is still alive. It then grows the acting unit by adding an ExtraPower
 * condition of power and an ExtraHp condition of maxHp. initOtherParam reads the three numbers,
 * and getBattleDescription fills them into localized text along with the formatted tag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Gluttony : TagActionDamage {

	float power = 1f;
	float maxHp = 4f;

	/// <summary>
	/// Each key replaces its default only when present. damage writes the field inherited from
	/// TagActionDamage.
	/// </summary>
	protected override void initOtherParam (Dictionary<string, string> param){
		if(param.ContainsKey("power")){
			power = float.Parse(param["power"]);
		}

		if(param.ContainsKey("maxHp")){
			maxHp = float.Parse(param["maxHp"]);
		}

		if(param.ContainsKey("damage")){
			damage = float.Parse(param["damage"]);
		}
	}

	public override string getBattleTitle () {
		return DCLocalization.instance.Get("battleinfo_gluttony_title");
	}

	public override string getBattleDescription () {
		DCLocalization loc = DCLocalization.instance;
		string tag = string.Format(loc.Get("tag_format"), loc.Get(tagName));
		return loc.Get("battleinfo_gluttony_desc").Replace("{tag}",tag).Replace("{power}", power.ToString()).Replace("{maxHP}", maxHp.ToString()).Replace("{damage}",damage.ToString());
	}
	
	protected override IEnumerator perform(GamePlayManager gm, Chessman target){
		if(target.hp > 0f){
			// Default damage data is built for this attacker, action and target, and then its
			// power entry is replaced with the damage value.
			Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
			damageData["power"] = damage;
			GameObject targetFx = gm.resourcePool.getNextObject("vortex tornado");
			targetFx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point, 0f));
			// The one-second wait lets the tornado effect play before the damage lands.
			yield return new WaitForSeconds(1f);
			
			yield return StartCoroutine(target.takeDamage(_chessman, damageData));
		}
		
		// This growth step runs even when the target was already at zero hp, so the unit grows on
		// every call to perform.
		GameObject fx = gm.resourcePool.getNextObject("pickup smiley");
		fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		yield return new WaitForSeconds(1f);
		
		// With the defaults, each perform adds 1 power and 4 max hp to this unit.
		ConditionData dpower = new ConditionData();
		dpower.name = "ExtraPower";
		dpower.param = new Dictionary<string, string>();
		dpower.param["additionPower"] = power.ToString();
		_chessman.cm.addCondition(dpower, _chessman);
		
		ConditionData dhp = new ConditionData();
		dhp.name = "ExtraHp";
		dhp.param = new Dictionary<string, string>();
		dhp.param["additionMaxHp"] = maxHp.ToString();
		_chessman.cm.addCondition(dhp, _chessman);

		yield return null;
	}
	
}
