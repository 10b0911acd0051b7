/// <summary>
/// At BattleStart a living chessman sends a candy effect to each living ally of its camp, and each
/// ally receives one condition picked at random from those parsed from the "capabilities"
/// parameter. addRandomCondition first moves an effect to a point above the board. It then starts
/// giveCandy for the allies from index 1 on, every 0.5 seconds, and awaits the one for index 0
/// last.
/// </summary>
public class CandyParty : ChessmanComponent, IBattleStart {
	private ConditionData[] conditions;

	public CandyParty() {
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);

		if ((this._componentData.param != null) && this._componentData.param.ContainsKey("capabilities")) {
			string[] array = null;
			try {
				// "capabilities" is a JSON array of strings, each itself JSON turned into a
				// ConditionData; an empty array leaves conditions unset.
				array = JsonFx.Json.JsonReader.Deserialize<string[]>(this._componentData.param["capabilities"]);
				if (array != null && array.Length > 0) {
					this.conditions = new ConditionData[array.Length];
					for (int i = 0; i < array.Length; i++) {
						this.conditions[i] = JsonData<ConditionData>.convertFromJson(array[i]);
					}
				}
			} catch (System.Exception ex) {
				// A parse failure is logged together with the raw parameter text and is not
				// rethrown.
				UnityEngine.Debug.LogError("[CandyParty][onAdd] Parsing capabilities failed. " + ex.Message);
				UnityEngine.Debug.LogError(this._componentData.param["capabilities"]);
				array = null;
			}
		}
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_candy_party_title");
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_candy_party_desc");
	}

	public override string getAddonIconName() {
		return null;
	}

	public override System.Collections.IEnumerator onReceiveEvent(GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;

		if ((e.type == ChessmanComponent.Type.BattleStart) && (this._chessman.hp > 0.0)) {
			System.Collections.Generic.List<Chessman> allyList = gm.bf.unitController.getChessmanList(this._chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
			if ((allyList != null) && (allyList.Count > 0)) {
				// Condition can't apply to Zero Hp
				for (int i = allyList.Count - 1; i >= 0; i--) {
					if (allyList[i].hp <= 0f) {
						allyList.RemoveAt(i);
					}
				}

				if (allyList.Count > 0) {
					yield return StartCoroutine(addRandomCondition(gm, allyList));
				}
			}
		}
		yield return null;
	}

	protected override void _activate() {
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
	}

	protected override void _deactivate() {
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
	}

	private System.Collections.IEnumerator addRandomCondition(GamePlayManager gm, System.Collections.Generic.List<Chessman> chessmanList) {
		UnityEngine.GameObject slefFx;
		if (chessmanList != null && chessmanList.Count > 0) {
			slefFx = gm.resourcePool.getNextObject("pl rainbow blaze 03");
			slefFx.placeIn(gm.bf.effectFolder, this._chessman.transform.localPosition);

			// The gathering point is cell (2,4)'s local position raised by 128 units; at 600 units
			// per second, 300 units of travel takes 0.5 seconds.
			UnityEngine.Vector3 readyPosition = gm.bf.pointToLocalPosition(new UnityEngine.Vector3(2f, 4f)) + new UnityEngine.Vector3(0f, 128f);
			float readyDuration = UnityEngine.Vector3.Distance(slefFx.transform.localPosition, readyPosition) / 600f;
			DCTweenPosition.Begin(slefFx, readyDuration, readyPosition);
			yield return new UnityEngine.WaitForSeconds(readyDuration);

			UnityEngine.WaitForSeconds delay = new UnityEngine.WaitForSeconds(0.5f);
			// Starting at 1 leaves ally 0 for last so that the final giveCandy is awaited while
			// the others run in parallel. With three allies, ally 1 starts at 0s, ally 2 at 0.5s
			// and ally 0 at 1.0s.
			for (int i = 1; i < chessmanList.Count; i++) {
				StartCoroutine(this.giveCandy(gm, chessmanList[i], readyPosition));
				yield return delay;
			}
			// The gathering effect stops emitting before the last candy leaves.
			slefFx.GetComponent<UnityEngine.ParticleSystem>().Stop();
			yield return StartCoroutine(this.giveCandy(gm, chessmanList[0], readyPosition));
		}
		yield return null;
	}

	private System.Collections.IEnumerator giveCandy(GamePlayManager gm, Chessman target, UnityEngine.Vector3 fromPosition) {
		UnityEngine.GameObject fx = gm.resourcePool.getNextObject("pl rainbow blaze 03");
		fx.placeIn(gm.bf.effectFolder, fromPosition);

		float duration = UnityEngine.Vector3.Distance(fromPosition, target.transform.localPosition) / 600f;
		TweenPosition tween = DCTweenPosition.Begin(fx, duration, target.transform.localPosition);
		tween.method = UITweener.Method.EaseIn;

		yield return new UnityEngine.WaitForSeconds(duration);
		fx.GetComponent<UnityEngine.ParticleSystem>().Stop();
		// Random.Range with int bounds excludes the top, so any condition in the list can be
		// picked, and the same one can go to several allies.
		target.cm.addCondition(conditions[UnityEngine.Random.Range(0, conditions.Length)], this._chessman);

		yield return new UnityEngine.WaitForSeconds(0.5f);
	}
}
