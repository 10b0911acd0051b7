/*
 * When the UnitEnterListener base picks a target and checkTarget accepts it, this component plays
 * an attack animation and aura on the owner, shows a smiley on the target, and casts a condition
 * on it. checkTarget accepts living non-enemy units whose capability filter level is at most
 * ImmuneLeaderSkill and whose originalPower is at most 1. castOnTarget adds an ExtraPower
 * condition carrying additionPower; subclasses replace it to cast something else.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MeekBless : UnitEnterListener {
	protected float additionPower = 1f;

	#region implement IAddon
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
		// This runs after base setup; a missing "additionPower" key keeps the default of 1.
		if (_componentData.param != null && _componentData.param.ContainsKey("additionPower")) {
			additionPower = float.Parse(_componentData.param["additionPower"]);
		}
	}
	#endregion
	#region implement Command
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_meek_bless_title").Replace("{num}", additionPower.ToString());
	}
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_meek_bless_desc").Replace("{num}", additionPower.ToString());
	}
	#endregion

	protected override bool checkTarget(Chessman target) {
		// not alive 
		if (target.hp <= 0) {
			return false;
		}
		// enemy
		if (_chessman.isEnemy(target)) {
			return false;
		}
		// still search / immunnce leader skill
		if (target.cm.getCapabilityFilterLevel() > (int)UnitController.CapabilityFilterLevel.ImmuneLeaderSkill) {
			return false;
		}
		// power bigger
		if (target.originalPower > 1f) {
			return false;
		}
		return true;
	}
	protected override IEnumerator perform(GamePlayManager gm, Chessman target) {
		// say start
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));
		GameObject fx = gm.resourcePool.getNextObject("power aura");
		fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);

		yield return new WaitForSeconds(0.5f);

		GameObject targetFx = gm.resourcePool.getNextObject("pickup smiley");
		targetFx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));
		yield return new WaitForSeconds(0.7f);

		// bless
		castOnTarget(target);

		// say end
		fx.GetComponent<ParticleSystem>().Stop();
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
		// The 0.21s wait outlasts the 0.2s revert, so the sprite is restored before perform ends.
		yield return new WaitForSeconds(0.21f);
	}

	protected virtual void castOnTarget(Chessman target) {
		ConditionData data = new ConditionData();
		data.name = "ExtraPower";
		data.param = new Dictionary<string, string>();
		// The value is stored as a string in the condition's param dictionary.
		data.param["additionPower"] = additionPower.ToString();
		target.cm.addCondition(data, _chessman);
	}
}
