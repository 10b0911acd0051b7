/// <summary>
/// At BattleStart, gives its chessman a Shield condition whose "time" parameter is amount. This
/// happens only when the chessman is alive, has no Shield yet, and some living chessman returned by
/// the ImmuneLeaderSkill lookup carries the configured tag. The description combines the localized
/// tag name with the shield title.
/// </summary>
public class Bonding : ChessmanComponent, IBattleStart {
	protected string targetTagName = string.Empty;
	protected float amount = 1f;

	public Bonding() {
	}

	protected override void initParam(System.Collections.Generic.Dictionary<string, string> param) {
		if (param != null) {
			if (param.ContainsKey("tag")) {
				this.targetTagName = param["tag"];
			}
			if (param.ContainsKey("amount")) {
				// float.Parse throws on a malformed amount; absent keys keep the defaults.
				this.amount = float.Parse(param["amount"]);
			}
		}
	}

	public override string getBattleTitle() {
		DCLocalization instance = DCLocalization.instance;
		return instance.Get("battleinfo_bonding_title");
	}

	public override string getBattleDescription() {
		DCLocalization instance = DCLocalization.instance;
		string str = instance.Get("tag_format");
		// The tag's localized name is wrapped in the tag_format pattern, then put into {tag},
		// while the shield title with amount in {num} goes into {shield}.
		string tag = string.Format(str, instance.Get(this.targetTagName));
		string shield = instance.Get("battleinfo_shield_title").Replace("{num}", this.amount.ToString());
		return instance.Get("battleinfo_bonding_desc").Replace("{tag}", tag).Replace("{shield}", shield);
	}

	protected override void _activate() {
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
	}

	protected override void _deactivate() {
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
	}

	public override bool shouldExecuteEvent(GPEvent e) {
		if (this._chessman.hp <= 0.0) return false;
		// Skipping when a Shield is already present stops a second shield from being added at a
		// later BattleStart.
		if (this.hasShield()) return false;

		GamePlayManager instance = GamePlayManager.instance;
		// This call names no camp; any returned living chessman with the tag, the bearer included,
		// satisfies the check.
		System.Collections.Generic.List<Chessman> chessmanList = instance.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		chessmanList = instance.bf.unitController.filterZeroHp(chessmanList);

		if (chessmanList == null) return false;

		for (int i = 0; i < chessmanList.Count; i++) {
			if (chessmanList[i].hasTag(this.targetTagName)) {
				return true;
			}
		}
		return false;
	}

	public override System.Collections.IEnumerator onReceiveEvent(GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;

		this._chessman.attackingDepth();
		yield return StartCoroutine(this._chessman.playSpriteFolderAnimation(this._chessman.attackAnimationName(UnityEngine.Vector3.zero), false));

		UnityEngine.GameObject fx = gm.resourcePool.getNextObject("hit misc c");
		fx.placeIn(gm.bf.effectFolder, this._chessman.transform.localPosition);

		UnityEngine.GameObject data = gm.resourcePool.getNextObject("pick up diamond");
		data.placeIn(gm.bf.effectFolder, this._chessman.transform.localPosition);

		ConditionData shieldData = new ConditionData();
		shieldData.name = "Shield";
		shieldData.param = new System.Collections.Generic.Dictionary<string, string>();
		// The amount goes in as text via ToString, so 1f becomes "1".
		shieldData.param["time"] = this.amount.ToString();
		this._chessman.cm.addCondition(shieldData, this._chessman);

		// The callback passed here is resetDepth, which pairs with the attackingDepth call at the
		// start; the 0.4 second wait outlasts the 0.2 second revert.
		this._chessman.revertSpriteFolder(0.2f, this._chessman.resetDepth);
		yield return new UnityEngine.WaitForSeconds(0.4f);
	}

	/// <summary>
	/// Detects a shield by scanning ILateModifyDamage conditions for a runtime type whose simple
	/// name is exactly "Shield"; types with any other name don't count.
	/// </summary>
	protected bool hasShield() {
		System.Collections.Generic.List<ILateModifyDamage> shieldList = this._chessman.cm.getConditions<ILateModifyDamage>();
		if (shieldList == null) return false;

		for (int i = 0; i < shieldList.Count; i++) {
			if (shieldList[i].GetType().Name == "Shield") {
				return true;
			}
		}
		return false;
	}
}
