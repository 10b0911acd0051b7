using System;
using System.Collections.Generic;
using UnityEngine;

using Quaritix;

/// <summary>
/// The panel where a new player picks a first leader among the candidates laid out on it, one
/// chess id each. A tap asks to confirm the candidate and hands its chess id to onConfirmLeader; a
/// long press opens its detail.
/// </summary>
public class SelectFirstLeaderPanel : DCBase, IUIEventHandler {
	public DisplayChessman[] candidates;
	public string[] leaderIds;

	public Action<string> onConfirmLeader;

	void Start() {
		ResourceLoader resourceLoader = ResourceLoader.instance;
		for (int i = 0; i < candidates.Length; i++) {
			candidates[i].useData(resourceLoader.getChessmanData(leaderIds[i]), null);
			candidates[i].handLayout();
			candidates[i].uiEventHandler.setHandler(this);
		}
	}

	public void onClick(GameObject o) {
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		lm.playConfirmSound();

		string leaderId = leaderIds[Array.IndexOf(candidates, o.GetComponent<DisplayChessman>())];
		ChessmanData chessmanData = ResourceLoader.instance.getChessmanData(leaderId);

		ButtonInfo confirmButton = new ButtonInfo();
		confirmButton.buttonText = l10n.Get("dialog_btn_select_leader");
		confirmButton.buttonColor = Dialog.ButtonColor.Red;
		confirmButton.callback = delegate() {
			lm.dialogController.hideTopDialogThen(delegate() {
				onConfirmLeader(leaderId);
			});
		};
		List<ButtonInfo> buttons = new List<ButtonInfo>() { confirmButton, lm.dialogController.okThenCloseButton("dialog_btn_cancel") };
		lm.dialogController.showLargeDialog(chessmanData, chessmanData.dialogTitleText(), buttons);
	}

	public void onPress(GameObject o, bool isDown) {
	}

	public void onLongPress(GameObject o) {
		Dictionary<string, object> info = new Dictionary<string, object>();
		info.Add("chessmanData", o.GetComponent<DisplayChessman>().getChessmanData());
		NotificationCenter.DefaultCenter().postNotification("show detail info", null, info);
	}

	public void onSelect(GameObject o, bool selected) {
	}

	public void onDrag(GameObject o, Vector2 delta) {
	}

	public void onDrop(GameObject o, GameObject drop) {
	}

	public void willRemove(GameObject o) {
	}
}
