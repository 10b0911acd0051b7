/*
 * A unit-enter listener keyed on a tag. When the inherited trigger passes a target carrying
 * tagName, this chessman shows an alert. It then fires a sonic projectile at a random enemy in its
 * combat area and damages that enemy. initParam reads the tag and hands the rest of the parameters
 * to the virtual initOtherParam. The heal, SP and addon variants override initOtherParam to read
 * their own values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class TagActionDamage : UnitEnterListener {

	/// <summary>
	/// This holds the tag that checkTarget matches and that the descriptions localize. It stays
	/// null without a tag parameter.
	/// </summary>
	protected string tagName;
	protected float damage = 1.0f;
	
	#region UnitEnterListener implementation
	protected override void initParam(Dictionary<string, string> param) {
		if (param != null) {
			if (param.ContainsKey("tag")) {
				tagName = param["tag"];
			}
			// This is only called when param is not null, so overrides can index param without
			// checking it.
			initOtherParam(param);
		}
	}
	
	protected virtual void initOtherParam(Dictionary<string, string> param) {
		if (param.ContainsKey("damage")) {
			// float.Parse uses the current culture's number format.
			damage = float.Parse(param["damage"]);
		}
	}
	
	protected override bool checkTarget(Chessman target) {
		return target.hasTag(tagName);
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_tag_action_damage_title");
	}
	
	public override string getBattleDescription() {
		DCLocalization localization = DCLocalization.instance;
		string tag = string.Format(localization.Get("tag_format"), localization.Get(tagName));
		return localization.Get("battleinfo_tag_action_damage_desc").Replace("{tag}", tag).Replace("{num}", damage.ToString());
	}

	protected override IEnumerator perform(GamePlayManager gm, Chessman target) {
		// The victim is chosen from enemies in the combat area, not from the unit that triggered
		// the listener.
		List<Chessman> enemies = gm.bf.unitController.getUnitsInCombatArea(_chessman, gm.getPlayer(_chessman.camp).againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if (enemies == null || enemies.Count == 0) {
			yield break;
		}
		
		Chessman attackingTarget = enemies[DCUtility.RandomRange(0, enemies.Count)];
		
		// The alert sits 32 units right and 32 units up from the chessman's position.
		GameObject exclamation = gm.resourcePool.getNextObject("alert").placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point, 0.0f) + new Vector3(32.0f, 32.0f));
		exclamation.GetComponent<Animation>().Play("alert");
		
		yield return new WaitForSeconds(1.0f);
		NGUITools.SetActiveSelf(exclamation, false);
		
		Vector3 startPosition = gm.bf.pointToLocalPosition(_chessman.point, 0.0f);
		Vector3 endPosition = gm.bf.pointToLocalPosition(attackingTarget.point, 0.0f);
		
		GameObject fx = gm.resourcePool.getNextObject("sonic").placeIn(gm.bf.effectFolder, startPosition);
		// The rotation faces from the end back toward the start, with Vector3.back as up.
		fx.transform.localRotation = Quaternion.LookRotation(startPosition - endPosition, Vector3.back);
		
		float speed = 480.0f;
		// The travel time grows with distance. For example, 240 units apart at a speed of 480
		// gives 0.5 seconds.
		float duration = Vector3.Distance(startPosition, endPosition) / speed;
		DCTweenPosition.Begin(fx, duration, endPosition);
		yield return new WaitForSeconds(duration);
		
		fx.GetComponent<ParticleSystem>().Stop(true);
		
		GameObject hitFx = gm.resourcePool.getNextObject("hit").placeIn(gm.bf.effectFolder, endPosition);
		
		Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, attackingTarget);
		// The default damage data is kept, and only its power is replaced with this component's
		// damage.
		damageData["power"] = damage;
		yield return StartCoroutine(attackingTarget.takeDamage(_chessman, damageData));
	}
	#endregion
}
