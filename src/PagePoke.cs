using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pokes for a piece through the adapter the page is given ("adapter", an IPokeAdapter): the
/// adapter sends the poke and handles its errors, names the piece found, and settles the poke once
/// the player has seen the piece. The back button is the adapter's too.
/// </summary>
public class PagePoke : LobbyPage {
	IPokeAdapter adapter;

	public override string getPageName() {
		return "poke";
	}

	public override bool canChangeToNews() {
		return false;
	}

	public override LobbyBottomFrame.TabNames tabName() {
		return LobbyBottomFrame.TabNames.None;
	}

	public override bool isTabEnabled() {
		return false;
	}

	public override bool isTabHidden() {
		return false;
	}

	public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param) {
		adapter = param.getParam("adapter") as IPokeAdapter;
		lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_poke"), LobbyTitleBar.Size.Normal, delegate() {
			adapter.onClickBackButton();
		});
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());
		adapter.pageReady();
	}

	public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
		adapter = null;
		lm.hideTitleBar();
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640, 0)).waitTweener());
	}

	public void onClickPoke() {
		LobbyManager.instance.dialogController.showConnecting();
		adapter.requestPoke(didPoke, adapter.handlePokeError);
	}

	void didPoke(PokeResultData result) {
		LobbyManager.instance.dialogController.hideConnectionDialogThen(showPokedChessman);
	}

	/// <summary>
	/// With no piece found there is nothing to settle.
	/// </summary>
	void showPokedChessman() {
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		ChessmanData chessmanData = adapter.getLastPokedChessmanData();
		if (chessmanData == null) {
			List<ButtonInfo> closeButtons = new List<ButtonInfo>() { lm.dialogController.okThenCloseButton() };
			lm.dialogController.showSmallDialog(l10n.Get("dialog_msg_poke_nothing"), closeButtons);
			return;
		}

		ButtonInfo okButton = new ButtonInfo();
		okButton.buttonText = l10n.Get("dialog_btn_ok");
		okButton.callback = delegate() {
			lm.dialogController.hideTopDialogThen(adapter.didPoke);
		};
		lm.dialogController.showLargeDialog(chessmanData, chessmanData.dialogTitleText(), l10n.Get("dialog_msg_poke_get"), new List<ButtonInfo>() { okButton });
	}
}
