/// <summary>
/// At BattleEnd, a living chessman standing on a "tide" enchantment plays its attack animation and
/// heal effects, then adds amount HP to each living ally of its camp and shows a heal number on
/// each. shouldExecuteEvent checks the cell, onReceiveEvent builds the target list, and
/// performAnimation runs the effects and healing.
/// </summary>
public class SeaBless : ChessmanComponent, IBattleEnd {
	private float amount = 3f;

	public SeaBless() {
	}

	protected override void initParam(System.Collections.Generic.Dictionary<string, string> param) {
		if ((param != null) && param.ContainsKey("amount")) {
			// float.Parse throws on malformed text; without the key the default of 3 remains.
			this.amount = float.Parse(param["amount"]);
		}
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_sea_bless_title").Replace("{num}", this.amount.ToString());
	}

	public override string getBattleDescription() {
		DCLocalization instance = DCLocalization.instance;
		string str = instance.Get("enchantment_name_tide");
		return instance.Get("battleinfo_sea_bless_desc").Replace("{num}", this.amount.ToString()).Replace("{tide}", str);
	}

	protected override void _activate() {
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
	}

	protected override void _deactivate() {
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
	}

	public override bool shouldExecuteEvent(GPEvent e) {
		if (this._chessman.hp <= 0.0) return false;

		GamePlayManager instance = GamePlayManager.instance;
		Enchantment enchantment = instance.bf.enchantmentController.getEnchantment(this._chessman.point);
		if (enchantment == null) return false;
		// Only an enchantment whose data id equals "tide" counts; a cell with any other
		// enchantment or none blocks the effect.
		return enchantment.getData().id == "tide";
	}

	public override System.Collections.IEnumerator onReceiveEvent(GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;
		Chessman chessman = this._chessman;
		System.Collections.Generic.List<Chessman> targets = gm.bf.unitController.getChessmanList(chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if (targets == null) yield break;

		// Removing from the end keeps the indices valid while dead entries are deleted; if none
		// remain, no animation plays.
		for (int i = targets.Count - 1; i >= 0; i--) {
			if (targets[i].hp <= 0.0) {
				targets.RemoveAt(i);
			}
		}
		if (targets.Count == 0) {
			yield break;
		}
		yield return StartCoroutine(this.performAnimation(gm, chessman, targets));
	}

	private System.Collections.IEnumerator performAnimation(GamePlayManager gm, Chessman chessman, System.Collections.Generic.List<Chessman> targets) {
		chessman.attackingDepth();
		yield return StartCoroutine(chessman.playSpriteFolderAnimation(chessman.attackAnimationName(UnityEngine.Vector3.zero), false));

		UnityEngine.GameObject fx = gm.resourcePool.getNextObject("heal01");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(chessman.point));
		yield return new UnityEngine.WaitForSeconds(1.5f);

		System.Collections.Generic.List<UnityEngine.GameObject> subfx = gm.resourcePool.getNextObject("circular light", targets.Count);
		for (int i = 0; i < subfx.Count; i++) {
			// subfx[i] is placed on targets[i], pairing each effect with a target by index.
			subfx[i].placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(targets[i].point));
		}
		yield return new UnityEngine.WaitForSeconds(1f);
		for (int i = 0; i < subfx.Count; i++) {
			subfx[i].GetComponent<UnityEngine.ParticleSystem>().Stop();
		}
		for (int i = 0; i < targets.Count; i++) {
			// HP is raised by adding amount straight to hp; 5 with the default 3 becomes 8.
			targets[i].hp += this.amount;

			GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
			number.transform.localPosition = gm.bf.pointToLocalPosition(targets[i].point);
			// "{0}" prints the float as it is, so 3 shows "3" and 2.5 shows "2.5".
			number.label.text = string.Format("{0}", this.amount);
			number.jump();
		}
		fx.GetComponent<UnityEngine.ParticleSystem>().Stop();
		chessman.revertSpriteFolder(0.2f, chessman.resetDepth);
		// The 0.21 second wait outlasts the 0.2 second sprite revert.
		yield return new UnityEngine.WaitForSeconds(0.21f);
	}
}
