/*
 * This TagActionDamage subclass finds the opposing units in the owner's combat area and plays a
 * roar effect. It then damages the units that are already stunned and stuns the rest.
 * initOtherParam reads the "damage" param; the tagName shown in the description comes from the
 * base.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LionRoaring : TagActionDamage {

	protected override void initOtherParam(Dictionary<string, string> param) {
		// Only the damage param is read here; a missing key keeps the current value.
		if (param.ContainsKey("damage")) {
			damage = float.Parse(param["damage"]);
		}
	}
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_lion_roaring_title").Replace("{num}", damage.ToString());
	}
	public override string getBattleDescription() {
		DCLocalization dc = DCLocalization.instance;
		string tag = string.Format(dc.Get("tag_format"), dc.Get(tagName));
		
		return dc.Get("battleinfo_lion_roaring_desc").Replace("{tag}", tag).Replace("{num}", damage.ToString());
	}

	protected override IEnumerator perform(GamePlayManager gm, Chessman target) {
		// find targets
		List<Chessman> enemies = gm.bf.unitController.getUnitsInCombatArea(_chessman, gm.getPlayer(_chessman.camp).againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		// With no enemies in the combat area, neither the roar nor any stun or damage happens.
		if(enemies == null || enemies.Count == 0) yield break;

		// effect
		yield return StartCoroutine(lionRoar(gm, _chessman));

		// main
		ConditionData stunnedData = new ConditionData();
		stunnedData.name = "Stunned";
		for (int i = 0; i < enemies.Count; i++) {
			if (hasStunned(enemies[i])) {
				Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, enemies[i]);
				damageData["power"] = damage;

				// Only the last enemy's damage is awaited, and earlier hits run at the same time.
				// If the last enemy is not yet stunned, nothing is awaited.
				if (i == enemies.Count - 1) {
					yield return gm.StartCoroutine(enemies[i].takeDamage(_chessman, damageData));
				} else {
					gm.StartCoroutine(enemies[i].takeDamage(_chessman, damageData));
				}
			} else {
				// Units that are not yet stunned get the condition instead of damage, so a single
				// roar never both stuns and damages the same unit.
				enemies[i].cm.addCondition(stunnedData, _chessman);
			}
		}
	}
	private bool hasStunned(Chessman c) {
		List<IAddon> list = c.getAllAddons();
		if (list == null) { return false; }
		for (int i = 0; i < list.Count; i++) {
			// The runtime type name of each addon is compared with "Stunned", so only an addon
			// class with exactly that name matches.
			string name = list[i].GetType().ToString();
			if (name == "Stunned") {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Here target is the owner itself; both effects are placed on its square 0.4s apart.
	/// </summary>
	private IEnumerator lionRoar(GamePlayManager gm, Chessman target) {
		GameObject lionFace = gm.resourcePool.getNextObject("pickup smiley");
		lionFace.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));

		yield return new WaitForSeconds(0.4f);
		GameObject lionHair = gm.resourcePool.getNextObject("ground impact");
		lionHair.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));
	}
}
