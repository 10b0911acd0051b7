using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks box pieces to sell: a tap selects a piece or drops it again, up to Constants.MaxSellNumber
/// at once. A piece in a team or a favourite can't be picked.
/// </summary>
public class PageSell : LobbyPage {
	public DCWrapContent wrapContent;

	List<BoxData.ChessData> selectedList = new List<BoxData.ChessData>();
	List<BoxData.ChessData> sortedList;
	UEHSellChessman handler = new UEHSellChessman();

	public override string getPageName() {
		return "sell";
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
		sortedList = FilterData.sortChesspieces(PlayerPostman.instance.playerData._box.vChesspieces,
			FilterData.readSorting("sort sell", FilterData.ChessSorting.RarityDesc));
		wrapContent.rowCount = Mathf.CeilToInt(sortedList.Count / 5f);
		wrapContent.onUpdateItem = onUpdateWrapItem;
		wrapContent.Start();

		lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_sell"), LobbyTitleBar.Size.Normal, delegate() {
			lm.changePage(lm.getPage("mid chesspiece"));
		});
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());
	}

	public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
		selectedList.Clear();
		sortedList = null;
		lm.hideTitleBar();
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640, 0)).waitTweener());
		ResourceLoader.instance.releaseChessmanAtlasCache();
	}

	public void toggleChessman(BoxData.ChessData chessData, ChessmanData chessmanData) {
		LobbyManager lm = LobbyManager.instance;
		if (selectedList.Contains(chessData)) {
			lm.playCancelSound();
			selectedList.Remove(chessData);
		} else if (chessData.favorite || selectedList.Count >= Constants.MaxSellNumber
			|| BoxData.isChesspieceInTeam(PlayerPostman.instance.playerData._box, chessData._id)) {
			lm.playAlertSound();
			return;
		} else {
			lm.playConfirmSound();
			selectedList.Add(chessData);
		}
		wrapContent.wrapContent(true);
	}

	void onUpdateWrapItem(GameObject o, int index, int rowIndex) {
		if (rowIndex < 0 || rowIndex >= wrapContent.rowCount) return;

		ChesspieceRow row = o.GetComponent<ChesspieceRow>();
		for (int i = rowIndex * 5, j = 0; j < 5; i++, j++) {
			DisplayChessman chessman = row.chesspieces[j];
			if (i >= sortedList.Count) {
				chessman.hiddenLayout();
				continue;
			}
			chessman.useData(ResourceLoader.instance.getChessmanData(sortedList[i].chessId), sortedList[i], true);
			chessman.handLayout();
			chessman.uiEventHandler.setHandler(handler);
			if (selectedList.Contains(sortedList[i])) {
				chessman.setLabel(DCLocalization.instance.Get("lbl_sell_selected"), Constants.ChessmanLabelMarkedColor);
			}
		}
	}
}
