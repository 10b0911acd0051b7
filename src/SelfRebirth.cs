using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

// 死时，每回合限定次数之内，在原位置上召唤指定的战斗单位
public class SelfRebirth : SelfDieListener, IStageStart {
	private string summonId;

	private int current = 0;
	private int limit = 30;
	private string battleDescKey = "battleinfo_self_rebirth_queen";

	public SelfRebirth() : base() {
	}
		
	// initialize data, must call after setting _componentData
	protected override void initParam(Dictionary<string, string> param) {
		if (param != null) {
			if (param.ContainsKey("summonId")) {
				this.summonId = param["summonId"];
			}
			if (param.ContainsKey("limit")) {
				// int.Parse throws on a non-integer value.
				this.limit = int.Parse(param["limit"]);
			}

			// For test
			if (param.ContainsKey("current")) {
				this.current = int.Parse(param["current"]);
			}
			if (param.ContainsKey("battleDescKey")) {
				this.battleDescKey = param["battleDescKey"];
			}
		}
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_self_rebirth_title");
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get(this.battleDescKey).Replace("{num}", this.limit.ToString());
	}

	protected override void _activate() {
		base._activate();
		GamePlayManager gm  = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.StageStart, this);
	}

	protected override void _deactivate() {
		base._deactivate();
		GamePlayManager gm  = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.StageStart, this);
	}

	public override IEnumerator onReceiveEvent(GPEvent e) {
		if (e.type == ChessmanComponent.Type.DidDie && e.sender == this._chessman) {
			// Once current reaches limit, the death passes without running the base flow, so no
			// death effect and no summon.
			if (this.current < this.limit) {
				this.current++;
				yield return GamePlayManager.instance.StartCoroutine(base.onReceiveEvent(e));
			}
		} else if (e.type == ChessmanComponent.Type.StageStart && (int)e.data["camp"] == (int)(this._chessman.camp)) {
			current = 0;
		}

		yield return null;
	}

	protected override GameObject getDeadFx(GamePlayManager gm) {
		return gm.resourcePool.getNextObject("sky rays");
	}

	protected override IEnumerator perform(GamePlayManager gm, GPEvent e) {
		yield return new WaitForSeconds(0.5f);

		ChessmanData unitData = ResourceLoader.instance.getChessmanData(summonId);
		// The summon is dropped if the enchantment controller rejects this unit type on this
		// point.
		if (!gm.bf.enchantmentController.validateSummonWithEnchantment(_chessman.point, unitData, _chessman.camp)) {
			yield break;
		}

		Vector3 summonPoint = this._chessman.point;
		yield return gm.StartCoroutine(gm.summonFlow.startSummonDescendantFlow(
			gm.getPlayer(_chessman.camp), unitData, summonPoint, "drop"));

		// 将current传给新召唤的单位
		Chessman summonedChessman = gm.bf.unitController.getChessman(summonPoint);
		// The unit now at the point must have the expected id before the count is handed over.
		if (summonedChessman == null || summonedChessman.getChessmanData().id != unitData.id) {
			Debug.LogWarning("SelfRebirth didn't create a correct unit");
			yield break;
		}
			
		SelfRebirth nextRebirth = null;
		List<IDidDie> dieComponents = summonedChessman.getComponents<IDidDie>();
		if (dieComponents != null) {
			for (int i = 0; i < dieComponents.Count; i++) {
				// If several SelfRebirth components match, the last one in the list receives the
				// count.
				if (dieComponents[i] is SelfRebirth) {
					nextRebirth = dieComponents[i] as SelfRebirth;
				}
			}
		}

		if (nextRebirth == null) {
			Debug.LogWarning("SelfRebirth didn't create a unit with SelfRebirth");
			yield break;
		} else {
			nextRebirth.setCurrent(this.current);
		}
	}

	public void setCurrent(int c) {
		this.current = c;
	}

	public int getCurrent() {
		return this.current;
	}
}
