/// <summary>
/// Makes a chessman damage itself at BattleEnd unless it took part in combat. UnitCombat events
/// sent by a component of this chessman set hasChangedInTurn, and a living chessman with the flag
/// unset takes damage at BattleEnd. The flag then resets. _activate also clears it, so each
/// activation starts fresh.
/// </summary>
public class Zeal : ChessmanComponent, IBattleEnd {
	private bool hasChangedInTurn;
	private float damage = 2f;

	public Zeal() {
	}

	protected override void initParam(System.Collections.Generic.Dictionary<string, string> param) {
		if ((param != null) && param.ContainsKey("damage")) {
			// float.Parse throws on malformed text; without the key the default of 2 remains.
			this.damage = float.Parse(param["damage"]);
		}
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_zeal_title").Replace("{num}", this.damage.ToString());
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_zeal_desc").Replace("{num}", this.damage.ToString());
	}

	protected override void _activate() {
		this.hasChangedInTurn = false;
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
		instance.eventCenter.register(ChessmanComponent.Type.UnitCombat, this);
	}

	protected override void _deactivate() {
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
		instance.eventCenter.unregister(ChessmanComponent.Type.UnitCombat, this);
	}

	public override System.Collections.IEnumerator onReceiveEvent(GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;

		if ((e.type == ChessmanComponent.Type.BattleEnd) && (this._chessman.hp > 0.0)) {
			yield return StartCoroutine(this.onBattleEnd(gm, e));
			// The flag is cleared only after a BattleEnd with the chessman alive; a dead bearer's
			// BattleEnd goes to onOtherEvent, which ignores it.
			hasChangedInTurn = false;
		} else {
			yield return StartCoroutine(this.onOtherEvent(gm, e));
		}
	}

	protected System.Collections.IEnumerator onBattleEnd(GamePlayManager gm, GPEvent e) {
		if (!this.hasChangedInTurn) {
			UnityEngine.GameObject fx = gm.resourcePool.getNextObject("disruptive force");
			fx.placeIn(gm.bf.effectFolder, this._chessman.transform.localPosition);

			yield return new UnityEngine.WaitForSeconds(1f);

			fx.GetComponent<UnityEngine.ParticleSystem>().Stop();
			System.Collections.Hashtable damageData = gm.eventCenter.getDefaultDamageData(this._chessman, this, this._chessman);
			damageData["power"] = this.damage;

			// The power defaults to 2, with this chessman as both source and target.
			yield return StartCoroutine(this._chessman.takeDamage(this._chessman, damageData));
		} else {
			yield return null;
		}
	}

	protected System.Collections.IEnumerator onOtherEvent(GamePlayManager gm, GPEvent e) {
		if (e.type == ChessmanComponent.Type.UnitCombat) {
			ChessmanComponent comp = e.sender as ChessmanComponent;
			Chessman chessman = comp.getChessman();
			// Only combat sent from a component on this same chessman sets the flag; combat by
			// other chessmen leaves it unchanged.
			if (chessman == this._chessman) {
				this.hasChangedInTurn = true;
			}
		}
		yield return null;
	}
}
