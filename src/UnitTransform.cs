/// <summary>
/// At BattleEnd, replaces a living, non-elite chessman with a new one of the same camp, built from
/// the data for transformId, on the same cell. startTransform plays the disappear animation and
/// removes the old unit through forceLeaveFlow, then places and registers the new unit. After that
/// it runs the chest hook, pushes DidEnterBattlefield, plays the appear animation and refreshes
/// positions. An eternal transform can't be dispelled, and its description gets a no-dispel note.
/// </summary>
public class UnitTransform : ChessmanComponent, IBattleEnd {
	private bool eternal;
	private string transformId = "148";
	private string battleDescKey = "battleinfo_unit_transform_frost_giant";

	public UnitTransform() {
	}

	public override bool canBeDispelled() {
		// eternal defaults to false, so the transform can be dispelled unless the parameter sets
		// it.
		return !this.eternal;
	}

	public override string getBattleTitle() {
		DCLocalization instance = DCLocalization.instance;
		if (this.eternal) {
			return instance.Get("battleinfo_unit_transform_eternal_title");
		}
		return instance.Get("battleinfo_unit_transform_title");
	}

	public override string getBattleDescription() {
		DCLocalization instance = DCLocalization.instance;
		if (this.eternal) {
			return instance.Get(this.battleDescKey) + instance.Get("battleinfo_no_dispel");
		}
		return instance.Get(this.battleDescKey);
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
		if (this._componentData.param != null) {
			if (this._componentData.param.ContainsKey("eternal")) {
				// bool.Parse accepts "true" or "false" in any letter case and throws on other
				// text; absent keys keep the defaults.
				this.eternal = bool.Parse(this._componentData.param["eternal"]);
			}
			if (this._componentData.param.ContainsKey("battleDescKey")) {
				this.battleDescKey = this._componentData.param["battleDescKey"];
			}
			if (this._componentData.param.ContainsKey("transformId")) {
				this.transformId = this._componentData.param["transformId"];
			}
		}
	}

	protected override void _activate() {
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
	}

	protected override void _deactivate() {
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
	}

	public override System.Collections.IEnumerator onReceiveEvent(GPEvent e) {
		if ((this._chessman.hp > 0.0) && !this._chessman.cm.isElite()) {
			GamePlayManager gm = GamePlayManager.instance;
			// The coroutines here run on gm, not on this component, so they don't depend on the
			// old chessman's object staying active.
			yield return gm.StartCoroutine(this.startTransform(gm));
		}
		yield return null;
	}

	private System.Collections.IEnumerator startTransform(GamePlayManager gm) {
		Chessman newChessman = this.createNewChessman(gm);
		// Cell and position are read before forceLeaveFlow runs, and the new unit is placed there
		// afterwards.
		UnityEngine.Vector3 point = this._chessman.point;
		UnityEngine.Vector3 targetPosition = gm.bf.pointToLocalPosition(point);

		this._chessman.attackingDepth();
		yield return gm.StartCoroutine(this._chessman.playSpriteFolderAnimation("chessman disappear", false));
		yield return gm.StartCoroutine(this._chessman.forceLeaveFlow());

		UnityEngine.GameObject fx = gm.resourcePool.getNextObject("firework blue");
		fx.placeIn(gm.bf.effectFolder, targetPosition);
		newChessman.gameObject.placeIn(gm.bf.unitFolder, targetPosition);

		// The new unit is added at the old cell only after the old unit has left it.
		gm.bf.unitController.tryAddUnit(newChessman, point);
		newChessman.didEnterBattlefield();

		yield return gm.bf.chestController.onChessmanEnterBattlefield(newChessman);

		System.Collections.Hashtable didEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.DidEnterBattlefield);
		didEnterData["chessman"] = newChessman;
		gm.eventCenter.pushEvent(ChessmanComponent.Type.DidEnterBattlefield, newChessman, didEnterData);

		yield return gm.StartCoroutine(newChessman.playSpriteFolderAnimation("chessman appear", true));
		// Positions are refreshed last, once the appear animation has finished.
		gm.bf.unitController.postUnitPositionChange();
	}

	private Chessman createNewChessman(GamePlayManager gm) {
		ChessmanFactory instance = ChessmanFactory.instance;
		ChessmanData chessmanData = ResourceLoader.instance.getChessmanData(this.transformId);
		// The new chessman is spawned at (10000, 10000), away from the board, and moved to its
		// cell later in startTransform.
		UnityEngine.Vector3 localPosition = new UnityEngine.Vector3(10000f, 10000f);
		Chessman newChessman = instance.createChessman(chessmanData, gm.bf.unitFolder, localPosition, this._chessman.camp, null);

		NGUITools.SetActiveSelf(newChessman.gameObject, true);
		return newChessman;
	}
}
