/*
 * Counts down the opposing camp's stage starts and then drains that camp's hp. On each StageStart
 * of a camp other than the owner's, it shows the current count. When the count is already zero,
 * the starting player loses amount camp hp, the screen shakes and camp hp is checked. countingDown
 * defaults to 5 and amount to 200, and both can be set through params.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoraleCountDown : ChessmanComponent, IStageStart {
	
	private float amount = 200;
	private int countingDown = 5;
	
	public int getCountDown() {
		return countingDown;
	}
	
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
		ChessmanComponentData componentData = data as ChessmanComponentData;
		Dictionary<string, string> param = componentData.param;
		if (param != null) {
			if (param.ContainsKey("countingDown")) {
				countingDown = int.Parse(param["countingDown"]);
			}
			if (param.ContainsKey("amount")) {
				amount = float.Parse(param["amount"]);
			}
		}
	}
	
	public override IEnumerator onReceiveEvent(GPEvent e) {
		DCPlayer.Camp camp = (DCPlayer.Camp)e.data["camp"];
		if (camp != _chessman.camp) {
			GamePlayManager gm = GamePlayManager.instance;
			gm.uiController.dialogController.showSmallDialog(DCLocalization.instance.Get("battle_counting_down").Replace("{num}", countingDown.ToString()), null, true);
			yield return new WaitForSeconds(1.5f * Time.timeScale);
			gm.uiController.dialogController.hideTopDialog();
			yield return new WaitForSeconds(1.0f * Time.timeScale);
			// Example: with countingDown 2, the dialog shows 2, then 1, then 0, and hp drops only
			// on that third opposing stage start. Once zero, the count no longer decrements, so
			// every later opposing stage start deducts amount again.
			if (countingDown == 0) {
				float duration = 0.7f;
				// camp is the event's camp, meaning the player whose stage is starting, not this
				// chessman's camp.
				gm.getPlayer(camp).campHp -= amount;
				yield return StartCoroutine(gm.uiController.shakeScreen(duration));
				gm.checkCampHp();
			} else {
				countingDown--;
			}
		}
		
		yield return null;
	}
	
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.StageStart, this);
	}

	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.StageStart, this);
	}
}
