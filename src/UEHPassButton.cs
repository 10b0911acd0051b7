/*
 * Pass button handler. A press animates the button, and a click ends the turn unless warnings are
 * on and the hero could still act without having played a chessman or a leader this turn; in that
 * case a reminder dialog appears.
 */
using UnityEngine;

public class UEHPassButton : IUIEventHandler { 

	public virtual void onClick(GameObject o) {
		var gm = GamePlayManager.instance;
		// The "warn pass" preference defaults to 1, so warnings stay on until the dialog's toggle
		// turns them off.
		if(PlayerPrefs.GetInt("warn pass", 1) == 1) {
			if(gm.hero.canDoSomething()) {
				if(!gm.hero.didPlayChessmanInTurn && !gm.hero.didPlayAnyLeader) {
					showPassWarnDialog(gm);
				} else {
					gm.endTurn();
				}
			} else {
				gm.endTurn();
			}
		} else {
			gm.endTurn();
		}
	}

	public void onPress(GameObject o, bool isDown) {
		if(isDown) {
			GamePlayManager.instance.uiController.buttonAnimation(o, null, false);
		}
	}

	public void onLongPress(GameObject o) {}

	public void onSelect(GameObject o, bool selected) {}

	public void onDrag(GameObject o, Vector2 delta) {}

	public void onDrop(GameObject o, GameObject drop) {}

	public void willRemove(GameObject o) {}

	void showPassWarnDialog(GamePlayManager gm) {
		var l = DCLocalization.instance;
		var ok = new ButtonInfo();
		ok.buttonText = l.Get("bf_btn_pass");
		ok.buttonColor = Dialog.ButtonColor.Red;
		ok.callback = () => {
			gm.uiController.dialogController.hideTopDialogThen(gm.endTurn);
		};

		var list = new System.Collections.Generic.List<ButtonInfo>();
		list.Add(ok);
		list.Add(gm.uiController.dialogController.okThenCloseButton("bf_btn_dont_pass"));

		var showPopCtrl = PlayerPrefs.GetInt("warn pass", 1) == 0;
		var dialog = gm.uiController.dialogController.showMediumDialog(l.Get("dialog_ttl_remind"),
			l.Get("bf_pass_warning"),
			l.Get("lbl_dont_ask_again"),
			showPopCtrl,
			list, true);
		// EventDelegate.Set replaces earlier handlers. Checking the toggle stores 0 and unchecking
		// it stores 1, so the next click reads the new choice.
		EventDelegate.Set(dialog.descToggle.onChange, () => {
			if(dialog.descToggle.value) {
				PlayerPrefs.SetInt("warn pass", 0);
			} else {
				PlayerPrefs.SetInt("warn pass", 1);
			}
		});
	}
}
