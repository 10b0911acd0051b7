/*
 * Summons new units on random free points when a same-camp unit carrying the configured tag dies,
 * as long as this unit is alive. initParam reads the tag, the description key and summonData.
 * summonData is a JSON array of arrays of unit ids: each inner array is one summon, and one of its
 * ids is chosen at random. For example, [["a","b"],["c"]] summons either "a" or "b", then "c", and
 * the description shows 2. shouldExecuteEvent filters the deaths. perform plays a skull effect and
 * then runs each summon through the summon flow in turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JsonFx.Json;

// 同阵营带指定标签的战斗单位阵亡时，在随机空位上召唤summonData中的战斗单位
public class Rebirth : ChessmanComponent, IDidDie {
	private string[][] summonData;
	private string tagName = "tag_goblin";
	private string battleDescKey = "battleinfo_rebirth_desc";

	public Rebirth() : base() {
	}

	// initialize data, must call after setting _componentData
	protected override void initParam(Dictionary<string, string> param) {
		if (param != null) {
			if (param.ContainsKey("tag")) {
				this.tagName = param["tag"];
			}

			if (param.ContainsKey("summonData") && !string.IsNullOrEmpty(param["summonData"])) {
				try {
					// A parse failure is logged and leaves summonData null, so a trigger plays
					// only the skull effect and summons nothing.
					this.summonData = JsonReader.Deserialize<string[][]>(param["summonData"]);  // json嵌套二维数组
				} catch (Exception e) {
					Debug.LogError("[Rebirth][initParam] Parsing summonData failed. " + e.Message);
					Debug.LogError(param["summonData"]);
					this.summonData = null;
				}
			}
			if (param.ContainsKey("battleDescKey")) {
				this.battleDescKey = param["battleDescKey"];
			}
		}
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_rebirth_title");
	}

	public override string getBattleDescription() {
		DCLocalization loca = DCLocalization.instance;

		int maxReborn = 0;
		if (this.summonData != null) {
			maxReborn = this.summonData.Length;
		}

		// 标签需要拼接
		string format = loca.Get("tag_format");
		// tag_format wraps the localized tag name before it is put into the description.
		string tagText = string.Format(format, loca.Get(this.tagName));

		return loca.Get(this.battleDescKey).Replace("{tag}", tagText).Replace("{num}", maxReborn.ToString());
	}

	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.DidDie, this);
	}

	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.DidDie, this);
	}

	public override bool shouldExecuteEvent(GPEvent e) {
		if (_chessman.hp <= 0) {
			return false;
		}

		Chessman c = e.sender as Chessman;
		if (c == null) {
			return false;
		}
		// This unit's own death is excluded; only other units of the same camp count.
		if (c == _chessman) {
			return false;
		}
		if (c.camp != _chessman.camp) {
			return false;
		}

		return c.hasTag(this.tagName);
	}

	public override IEnumerator onReceiveEvent (GPEvent e) {
		yield return StartCoroutine(perform(GamePlayManager.instance));
	}

	private IEnumerator perform(GamePlayManager gm) {
		GameObject fx = gm.resourcePool.getNextObject("skull resonance");
		fx.placeIn(gm.bf.effectFolder, this._chessman.transform.localPosition);
		yield return new WaitForSeconds(0.5f);

		if (this.summonData == null) {
			yield break;
		}

		for (int i = 0; i < this.summonData.Length; i++) {
			// Null groups and null ids are skipped, and the remaining groups still summon.
			if (this.summonData[i] == null) {
				continue;
			}

			int randomIdIndex = UnityEngine.Random.Range(0, this.summonData[i].Length);
			string id = this.summonData[i][randomIdIndex];
			if (id == null) {
				continue;
			}

			ChessmanData data = ResourceLoader.instance.getChessmanData(id);
			// Free points are fetched again for each group, so earlier summons in the same loop
			// take up their points first.
			List<Vector3> validPoints = this.getValidPoints(gm, data);
			// Without a valid point for this unit type, that group is skipped.
			if (validPoints.Count == 0) {
				continue;
			}
				
			int randomIndex = UnityEngine.Random.Range(0, validPoints.Count);
			Vector3 summonPoint = validPoints[randomIndex];
			validPoints.RemoveAt(randomIndex);
			GameObject fxObj = gm.resourcePool.getNextObject("shield leaves");
			fxObj.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(summonPoint));
			// Each summon completes before the next group chooses its point.
			yield return StartCoroutine(gm.summonFlow.startSummonDescendantFlow(
				gm.getPlayer (_chessman.camp), data, summonPoint, "drop"));
		}
	}

	protected List<Vector3> getValidPoints(GamePlayManager gm, ChessmanData data) {
		return gm.bf.unitController.getValidSummonPoints(data, this._chessman.camp);
	}
}
