/*
 * While active, listens for DidDie events and heals the living allies near this chessman each time
 * another chessman's death arrives while this one still has hp. The heal amount comes from the
 * "amount" param and defaults to 1. onReceiveEvent filters the allies and awaits healTarget, so
 * event handling lasts for the whole attack animation, light effect and heal numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FuneralBless : ChessmanComponent, IDidDie {
	private float amount = 1f;

	public FuneralBless() {}
	
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
		if(this._componentData.param != null && this._componentData.param.ContainsKey("amount")) {
			this.amount = float.Parse(this._componentData.param["amount"]);
		}
	}

	public override string getBattleTitle () {
		return DCLocalization.instance.Get("battleinfo_funeral_bless_title").Replace("{num}", amount.ToString());
	}

	public override string getBattleDescription () {
		return DCLocalization.instance.Get("battleinfo_funeral_bless_desc").Replace("{num}", amount.ToString());
	}

	public override string getAddonIconName () {
		return null;
	}

	public override IEnumerator onReceiveEvent(GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;
		if(e.type == ChessmanComponent.Type.DidDie) {
			Chessman c = e.sender as Chessman;
			// If the sender is not a Chessman, c is null, the inequality holds, and the heal still
			// runs.
			if(c != this._chessman && this._chessman.hp > 0f) {
				List<Chessman> nearAllyList = gm.bf.unitController.getNearAllies(this._chessman.camp, this._chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
				if(nearAllyList != null && nearAllyList.Count > 0) {
					// Backward removal drops allies already at 0 hp without skipping indices; an
					// emptied list skips healTarget entirely.
					for(int i = nearAllyList.Count - 1; i >= 0; i--) {
						if(nearAllyList[i].hp <= 0f) {
							nearAllyList.RemoveAt(i);
						}
					}
					if(nearAllyList.Count > 0) {
						yield return StartCoroutine(healTarget(gm, nearAllyList));
					}
				}
			}
		}
		yield return null;
	}

	protected override void _activate () {
		GamePlayManager gm = GamePlayManager.instance;
		
		gm.eventCenter.register(Type.DidDie, this);
	}
	
	protected override void _deactivate () {
		GamePlayManager gm = GamePlayManager.instance;
		
		gm.eventCenter.unregister(Type.DidDie, this);
	}

	private IEnumerator healTarget(GamePlayManager gm, List<Chessman> chessmanList) {
		if(chessmanList != null && chessmanList.Count > 0) {
			this._chessman.attackingDepth();
			yield return StartCoroutine(this._chessman.playSpriteFolderAnimation(this._chessman.attackAnimationName(Vector3.zero), false));
			
			GameObject fx = gm.resourcePool.getNextObject("circular light");
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(this._chessman.point));
			
			// The 0.9 s pause lets the attack animation and light play before any hp changes.
			yield return new WaitForSeconds(0.9f);
			
			for(int i = 0; i < chessmanList.Count; i++) {
				// Each ally gets the same amount: with amount 2 and three allies, each gains 2 hp
				// and three heal numbers jump.
				chessmanList[i].hp += this.amount;
				GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
				number.transform.localPosition = gm.bf.pointToLocalPosition(chessmanList[i].point);
				number.label.text = string.Format("{0}", this.amount);
				number.jump();
			}

			// Stops the light's particle system, including its children, so it fades out instead
			// of vanishing.
			fx.GetComponent<ParticleSystem>().Stop(true);
			
			// Reverts the sprite over 0.2 s, with resetDepth passed as the callback. The 0.21 s
			// wait keeps the coroutine alive until that revert has had time to finish.
			this._chessman.revertSpriteFolder(0.2f, this._chessman.resetDepth);
			yield return new WaitForSeconds(0.21f);
		}
	}
}
