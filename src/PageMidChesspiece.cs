/*
 * Shows a fixed menu of three rows, one per page in pageNames, each labelled by the title key at
 * the same index; tapping a row switches the lobby to that page. Its title bar is shown with no
 * back action.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The chess piece menu, where the box, smelt and special smelt pages start and go back to.
/// </summary>
public class PageMidChesspiece : LobbyPage {
	public DCWrapContent wrapContent;

	/// <summary>
	/// The rows' pages, and the titles they show.
	/// </summary>
	static readonly string[] pageNames = { "box", "smelt", "special smelt" };
	/// <summary>
	/// Must keep the same length and order as pageNames, since a row's index picks from both
	/// arrays.
	/// </summary>
	static readonly string[] titleKeys = { "lobby_ttl_chesspiece", "lobby_ttl_smelt", "lobby_ttl_special_smelt" };

	public override string getPageName() {
		return "mid chesspiece";
	}

	public override bool canChangeToNews() {
		return true;
	}

	public override LobbyBottomFrame.TabNames tabName() {
		return LobbyBottomFrame.TabNames.Chesspieces;
	}

	public override bool isTabEnabled() {
		return true;
	}

	public override bool isTabHidden() {
		return false;
	}

	public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param) {
		wrapContent.rowCount = pageNames.Length;
		wrapContent.onUpdateItem = onUpdateWrapItem;
		wrapContent.Start();
		lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_mid_chesspiece"), LobbyTitleBar.Size.Normal);
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());
	}

	public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
		lm.hideTitleBar();
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640, 0)).waitTweener());
	}

	void onUpdateWrapItem(GameObject o, int index, int rowIndex) {
		if (rowIndex < 0 || rowIndex >= pageNames.Length) return;

		LobbyMenuButton button = o.GetComponent<LobbyMenuButton>();
		button.mainLabel.text = DCLocalization.instance.Get(titleKeys[rowIndex]);
		button.noComment();
		button.onClickButton = delegate(LobbyMidButton b) {
			LobbyManager lm = LobbyManager.instance;
			// rowIndex is captured for each refill, so row 1 opens "smelt" under the
			// lobby_ttl_smelt label.
			lm.changePage(lm.getPage(pageNames[rowIndex]));
		};
	}
}
