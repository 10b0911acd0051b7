/*
 * Lowers the SP of the hero side's leaders when this unit enters the battlefield. It reads the
 * amount from the component parameters when the component is added, and shows it in the battle
 * title and description. On its own DidEnterBattlefield event, while alive, it plays a tornado
 * effect and then subtracts the amount from every non-null hero leader, each with a floating SP
 * number.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

// 吸收属性，进场时使英雄方首领各减少N SP
public class Absorb : ChessmanComponent, IDidEnterBattlefield {
	/// <summary>
	/// Defaults to 1 and is replaced by the "amount" parameter; it is both the displayed number and
	/// the SP taken from each leader.
	/// </summary>
	private float amount = 1.0f;

	public Absorb() : base() {
	}

	public override string getBattleTitle() {
		DCLocalization loca = DCLocalization.instance;
		return loca.Get("battleinfo_absorb_title").Replace("{num}", this.amount.ToString());
	}

	public override string getBattleDescription() {
		DCLocalization loca = DCLocalization.instance;
		return loca.Get("battleinfo_absorb_desc").Replace("{num}", this.amount.ToString());
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);

		// parameter
		if (this._componentData.param != null && this._componentData.param.ContainsKey("amount")) {
			// float.Parse throws on a non-numeric value, so a malformed "amount" makes adding the
			// component fail.
			this.amount = float.Parse(this._componentData.param["amount"]);
		}
	}

	public override IEnumerator onReceiveEvent(GPEvent e) {
		Chessman c = e.sender as Chessman;
		// Registration is by event type, so other units' entries arrive here too; only this unit's
		// own entry, while it still has hp, triggers the effect.
		if (c == this._chessman && _chessman.hp > 0) {
			GamePlayManager gm = GamePlayManager.instance;

			// Dungeon不反吸
			if (this._chessman.camp == DCPlayer.Camp.Dungeon) {
				yield return StartCoroutine(this.performReduceDungeonSp(gm));
			} else {
				yield return StartCoroutine(this.performReduceHeroSp(gm));
			}
		}

		yield return null;
	}

	// override
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
	}

	// override
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
	}

	private IEnumerator performReduceHeroSp(GamePlayManager gm) {
		GameObject fx = gm.resourcePool.getNextObject("vortex tornado");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(this._chessman.point));
		// The one-second wait lets the tornado play before the numbers appear.
		yield return new  WaitForSeconds(1.0f);
		if (gm.hero.leader != null) {
			List<Chessman> leaders = gm.hero.leader;
			for (int i = 0; i < leaders.Count; i++) {
				if (leaders[i] != null) {
				GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.SP);
				number.transform.localPosition = gm.bf.getLocalPositionByChessman(leaders[i]);
				number.label.text = string.Format("-{0}", amount);
				number.jump();

					// With amount 1.5 and two leaders, each leader shows "-1.5" and loses 1.5 SP.
					leaders[i].sp -= amount;
				}
			}
		}
	}

	private IEnumerator performReduceDungeonSp(GamePlayManager gm) {
		yield return null;
	}
}
