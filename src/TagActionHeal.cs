/*
 * A tag variant that heals every living ally of its chessman by amount, with a heal number shown
 * over each ally. Instead of attacking, it plays an attack animation and a light effect. Tag
 * handling and triggering come from TagActionDamage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class TagActionHeal : TagActionDamage {

	private float amount = 1.0f;
	
	#region TagActionDamage
	/// <summary>
	/// This replaces the base method, so any damage parameter is ignored and amount keeps its
	/// default of 1 unless set.
	/// </summary>
	protected override void initOtherParam(Dictionary<string, string> param) {
		if (param.ContainsKey("amount")) {
			amount = float.Parse(param["amount"]);
		}
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_tag_action_heal_title");
	}
	
	public override string getBattleDescription() {
		DCLocalization localization = DCLocalization.instance;
		string tag = string.Format(localization.Get("tag_format"), localization.Get(tagName));
		return localization.Get("battleinfo_tag_action_heal_desc").Replace("{tag}", tag).Replace("{num}", amount.ToString());
	}
	
	protected override IEnumerator perform(GamePlayManager gm, Chessman target) {
		List<Chessman> allies = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		allies = gm.bf.unitController.filterZeroHp(allies);
		// With no living ally, nothing plays.
		if (allies == null || allies.Count == 0) {
			yield break;
		}
		
		// Perform healing
		_chessman.attackingDepth();
		string anim = _chessman.attackAnimationName(Vector3.zero);
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(anim, false));
		
		GameObject fx = gm.resourcePool.getNextObject("circular light").placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		// The healing happens 0.8 seconds after the light appears.
		yield return new WaitForSeconds(0.8f);
		
		for (int i=0;i<allies.Count;++i) {
			// Each ally gets the same amount, and every number shows it.
			allies[i].hp += amount;
			
			GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
			number.transform.localPosition = gm.bf.pointToLocalPosition(allies[i].point, 0.0f);
			number.label.text = string.Format("{0}", amount);
			number.jump();
		}

		// The light stops once every ally has been healed.
		fx.GetComponent<ParticleSystem>().Stop();
		
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
		yield return new WaitForSeconds(0.21f);
	}
	#endregion
}
