/*
 * When the inherited tag trigger fires, this chessman plays an attack animation and an aura. It
 * then gives each living ally one condition drawn at random from a configured list. Tag parsing
 * comes from TagActionDamage, but initOtherParam reads capabilities in place of damage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class TagActionAddon : TagActionDamage {

	private ConditionData[] conditions;
	
	#region TagActionDamage
	protected override void initOtherParam(Dictionary<string, string> param) {
		// The value is a JSON array of strings, and each string is itself a ConditionData in JSON.
		if (param.ContainsKey("capabilities")) {
			string[] capabilitiesStrArray = null;
			try {
				capabilitiesStrArray = JsonReader.Deserialize<string[]>(param["capabilities"]);
				if (capabilitiesStrArray != null && capabilitiesStrArray.Length > 0) {
					// The array is only created when at least one entry was parsed.
					conditions = new ConditionData[capabilitiesStrArray.Length];
					for (int i=0;i<capabilitiesStrArray.Length;++i) {
						conditions[i] = JsonData<ConditionData>.convertFromJson(capabilitiesStrArray[i]);
					}
				}
			}
			catch (System.Exception e) {
				// On failure the raw parameter is logged next to the error message.
				Debug.LogError("Parsing capabilities failed. " + e.Message);
				Debug.LogError(param["capabilities"]);
				capabilitiesStrArray = null;
			}
		}
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_tag_action_addon_title");
	}
	
	public override string getBattleDescription() {
		DCLocalization localization = DCLocalization.instance;
		string tag = string.Format(localization.Get("tag_format"), localization.Get(tagName));
		return localization.Get("battleinfo_tag_action_addon_desc").Replace("{tag}", tag);
	}
	
	protected override IEnumerator perform(GamePlayManager gm, Chessman target) {
		List<Chessman> allies = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		allies = gm.bf.unitController.filterZeroHp(allies);
		// With no living ally, no animation plays.
		if (allies == null || allies.Count == 0) {
			yield break;
		}
		
		// Perform animation
		_chessman.attackingDepth();
		string anim = _chessman.attackAnimationName(Vector3.zero);
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(anim, false));
		
		GameObject fx = gm.resourcePool.getNextObject("power aura").placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		yield return new WaitForSeconds(0.5f);
		
		// One smiley is fetched for each ally, and each is placed on that ally's point.
		List<GameObject> fxList = gm.resourcePool.getNextObject("pickup smiley", allies.Count);
		for (int i=0;i<allies.Count;++i) {
			fxList[i].placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(allies[i].point, 0.0f));
		}
		yield return new WaitForSeconds(0.7f);
		
		for (int i=0;i<allies.Count;++i) {
			// The condition is drawn separately for each ally, so allies can receive the same
			// condition or different ones.
			int r = DCUtility.RandomRange(0, conditions.Length);
			allies[i].cm.addCondition(conditions[r], _chessman);
		}
		
		// The aura stops only after every condition has been added.
		fx.GetComponent<ParticleSystem>().Stop();
		
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
		yield return new WaitForSeconds(0.21f);
	}
	#endregion
}
