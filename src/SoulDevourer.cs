using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Heals this unit when another unit dies, provided this unit is alive and below max hp. It reads
/// "amount" from the parameters. It plays the attack animation and a circular light effect, adds
/// amount to hp with a heal number, and then reverts the sprite and depth. Any death other than its
/// own counts, from either camp.
/// </summary>
public class SoulDevourer : ChessmanComponent, IDidDie {
	private float amount = 1;

	public SoulDevourer() : base() {
	}

	protected override void initParam(Dictionary<string, string> param) {
		if (param != null) {
			if (param.ContainsKey("amount")) {
				this.amount = float.Parse(param["amount"]);
			}
		}
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_soul_devourer_title").Replace("{num}", this.amount.ToString());
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_soul_devourer_desc").Replace("{num}", this.amount.ToString());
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
		Chessman c = e.sender as Chessman;
		// With hp 3 of 5 and amount 1, the unit heals to 4; at full hp or zero hp nothing happens.
		return c != this._chessman && this._chessman.hp > 0 && this._chessman.hp < this._chessman.maxHp;
	}

	public override IEnumerator onReceiveEvent (GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;

		this._chessman.attackingDepth();	// [Defect] Hard-coded
		yield return StartCoroutine(this._chessman.playSpriteFolderAnimation(
			this._chessman.attackAnimationName(Vector3.zero), false));

		GameObject fx = gm.resourcePool.getNextObject("circular light");
		fx.placeIn(gm.bf.effectFolder, this._chessman.transform.localPosition);
		// The 0.9 s wait lets the light build up before the heal number appears.
		yield return new WaitForSeconds(0.9f);

		// heal self
		this._chessman.hp += amount;
		GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
		number.transform.localPosition = gm.bf.pointToLocalPosition(this._chessman.point);
		number.label.text = string.Format("{0}", amount);
		number.jump();

		fx.GetComponent<ParticleSystem>().Stop();
		this._chessman.revertSpriteFolder(0.2f, this._chessman.resetDepth);	// [Defect] Hard-coded
		// The extra 0.01 s past the 0.2 s revert lets it finish before the next event runs.
		yield return new WaitForSeconds(0.2f + 0.01f);
	}
}
