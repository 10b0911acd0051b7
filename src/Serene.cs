/// <summary>
/// At BattleEnd, a living chessman plays its attack animation and a ground aura, then, if it is in
/// the Hero camp, adds amount SP to each of gm.hero's leaders and shows an SP number above each. A
/// bearer in any other camp plays the animation but gives nothing.
/// </summary>
public class Serene : ChessmanComponent, IBattleEnd {
	private float amount = 1f;

	public Serene() {
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
		if ((this._componentData.param != null) && this._componentData.param.ContainsKey("amount")) {
			// float.Parse throws on malformed text; without the key the default of 1 remains.
			this.amount = float.Parse(this._componentData.param["amount"]);
		}
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_serene_title").Replace("{num}", this.amount.ToString());
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_serene_desc").Replace("{num}", this.amount.ToString());
	}

	public override System.Collections.IEnumerator onReceiveEvent(GPEvent e) {
		// Other event types and dead bearers skip straight to the final yield.
		if ((e.type == ChessmanComponent.Type.BattleEnd) && (this._chessman.hp > 0.0)) {
			yield return StartCoroutine(this.addSP());
		}
		yield return null;
	}

	protected override void _activate() {
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
	}

	protected override void _deactivate() {
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
	}

	private System.Collections.IEnumerator addSP() {
		GamePlayManager gm = GamePlayManager.instance;
		this._chessman.attackingDepth();
		yield return StartCoroutine(this._chessman.playSpriteFolderAnimation(this._chessman.attackAnimationName(UnityEngine.Vector3.zero), false));

		UnityEngine.GameObject fx = gm.resourcePool.getNextObject("ground aura");
		fx.placeIn(gm.bf.effectFolder, this._chessman.transform.localPosition);
		// SP is handed out only after this one second pause.
		yield return new UnityEngine.WaitForSeconds(1f);

		DCPlayer.Camp campType = this._chessman.camp;
		// Leaders belong to gm.hero, so only the hero camp feeds them. An empty or null leader
		// list gives nothing.
		if ((campType == DCPlayer.Camp.Hero) && (gm.hero.leader != null) && (gm.hero.leader.Count > 0)) {
			for (int i = 0; i < gm.hero.leader.Count; i++) {
				GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.SP);
				// With amount 1 and two leaders, "1" appears over each leader and each gains 1 SP.
				number.transform.localPosition = gm.bf.getLocalPositionByChessman(gm.hero.leader[i]);
				number.label.text = string.Format("{0}", this.amount);
				number.jump();

				gm.hero.leader[i].sp += this.amount;
			}
		}
		this._chessman.revertSpriteFolder(0.2f, this._chessman.resetDepth);
		// Waits slightly longer than the 0.2 second sprite revert.
		yield return new UnityEngine.WaitForSeconds(0.21f);
	}
}
