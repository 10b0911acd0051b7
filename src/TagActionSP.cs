/*
 * A tag variant that adds amount SP to one hero leader, picked at random from the leaders whose SP
 * is below their maximum. Chessmen in the Dungeon camp skip it entirely.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class TagActionSP : TagActionDamage {

	private float amount = 1.0f;
	
	#region TagActionDamage
	/// <summary>
	/// Like the heal variant, this ignores damage and keeps amount at 1 when no parameter is given.
	/// </summary>
	protected override void initOtherParam(Dictionary<string, string> param) {
		if (param.ContainsKey("amount")) {
			amount = float.Parse(param["amount"]);
		}
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_tag_action_sp_title");
	}
	
	public override string getBattleDescription() {
		DCLocalization localization = DCLocalization.instance;
		string tag = string.Format(localization.Get("tag_format"), localization.Get(tagName));
		return localization.Get("battleinfo_tag_action_sp_desc").Replace("{tag}", tag).Replace("{num}", amount.ToString());
	}
	
	protected override IEnumerator perform(GamePlayManager gm, Chessman target) {
		// Do not perform attack animation
		if (_chessman.camp == DCPlayer.Camp.Dungeon) {
			yield break;
		}
		
		List<Chessman> candidate = new List<Chessman>();
		for (int i=0;i<gm.hero.leader.Count;++i) {
			// Null leaders and leaders already at full SP cannot be picked.
			if (gm.hero.leader[i] != null &&
			    gm.hero.leader[i].sp < gm.hero.leader[i].maxSP) {
				candidate.Add(gm.hero.leader[i]);
			}
		}
		if (candidate.Count == 0) {
			// If every leader is full, no animation plays.
			yield break;
		}
		
		Chessman leader = candidate[DCUtility.RandomRange(0, candidate.Count)];

		// Perform animation
		_chessman.attackingDepth();
		string anim = _chessman.attackAnimationName(Vector3.zero);
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(anim, false));
		
		GameObject fx = gm.resourcePool.getNextObject("ground aura").placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		yield return new WaitForSeconds(1.0f);
		
		GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.SP);
		// The number is placed at the leader's position on the battlefield, not over this
		// chessman.
		number.transform.localPosition = gm.bf.getLocalPositionByChessman(leader);
		number.label.text = string.Format("{0}", amount);
		number.jump();
		
		// The SP is added after the number has started its jump.
		leader.sp += amount;

		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
		// The wait lasts just past the 0.2 second sprite revert.
		yield return new WaitForSeconds(0.21f);
	}
	#endregion
}
