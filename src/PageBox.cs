/*
 * Shows the player's box of chess pieces in rows of five inside a recycling wrap list, sorted by a
 * stored sorting choice. Tapping a piece opens a dialog for detail or for marking it favorite.
 * Favorite marks change both the piece data and a BoxFavorData kept in persistent storage under
 * d_6. The page cannot finish leaving until that favor data has been sent to the server or
 * skipped, which leave waits for by polling isLeaveOK each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class PageBox : LobbyPage {

	#region PUBLIC members
	public DCWrapContent wrapContent;
	public UILabel boxNumberLabel;
	#endregion

	#region PRIVATE members
	private BoxData boxData;
	private List<BoxData.ChessData> sortedList;
	private int dataRowCount;
	private BoxFavorData boxFavor;
	/// <summary>
	/// Set by leaveOK and polled by leave each frame.
	/// </summary>
	private bool isLeaveOK;

	private UEHBoxChessman handler = new UEHBoxChessman();
	#endregion

	public override string getPageName () {
		return "box";
	}

    public override bool canChangeToNews()
    {
        return true;
    }

    public override LobbyBottomFrame.TabNames tabName () {
		return LobbyBottomFrame.TabNames.Chesspieces;
	}

	public override bool isTabEnabled () {
		return true;
	}

	public override bool isTabHidden () {
		return false;
	}

	public override IEnumerator enter (LobbyManager lm, LobbyManager.ChangePageParam param) {

		// Favor data is loaded from storage, or built fresh from the current box when nothing is
		// stored.
		boxFavor = DCIo.instance.readPersistentData<BoxFavorData> ("d_6");
		if (boxFavor == null) {
			boxFavor = new BoxFavorData ();
			boxFavor.displayId = PlayerPostman.instance.getDisplayId ();
			boxFavor.initWithBox (PlayerPostman.instance.playerData._box);
		}

		initWrap ();
        lm.showTitleBar (DCLocalization.instance.Get ("lobby_ttl_chesspiece"), LobbyTitleBar.Size.Normal, delegate {
            // The title bar button leads to the mid chesspiece page.
            lm.changePage (lm.getPage ("mid chesspiece"));
        });

        var tween = lm.tweenObjectPosition (gameObject, Vector3.zero);
        yield return StartCoroutine (DCExtension.waitTweener (tween));
    }

	public override IEnumerator leave (LobbyManager lm, LobbyManager.ChangePageParam param) {

		saveBeforeLeave ();
		// Holds the page flow until the server save finishes, is skipped, or its error dialog ends
		// in leaveOK.
		while (!isLeaveOK) {
			yield return null;
		}

		boxData = null;
		boxFavor = null;
		clearList ();

        lm.hideTitleBar ();
        // Slides the page off to x = 640 before the atlas cache is released.
        var tween = lm.tweenObjectPosition (gameObject, new Vector3 (640f, 0f));
        yield return StartCoroutine (DCExtension.waitTweener (tween));

		ResourceLoader.instance.releaseChessmanAtlasCache ();
    }

	private void initWrap () {

		boxData = PlayerPostman.instance.playerData._box;

		DCLocalization localization = DCLocalization.instance;
		boxNumberLabel.text = localization.Get ("lbl_box_number").Replace ("{num}", boxData.vChesspieces.Length.ToString()).Replace ("{max}", boxData.space.ToString());

		sortBox ();
		// With 12 pieces this is ceil(12 / 5) = 3 data rows. The wrap list gets one more row,
		// which onUpdateWrapItem moves out of view.
		dataRowCount = Mathf.CeilToInt ((float)sortedList.Count / 5f);

		wrapContent.rowCount = dataRowCount + 1;
		wrapContent.onUpdateItem = onUpdateWrapItem;
		wrapContent.Start ();

		wrapContent.wrapContent (true);
	}

	private void onUpdateWrapItem (GameObject o, int index, int rowIndex) {
		// Rows outside the data range are parked at x = 10000 instead of being disabled, then
		// brought back to x = 0 when reused for a data row.
		if (rowIndex < 0 || rowIndex >= dataRowCount) {
			o.transform.localPosition = new Vector3 (10000f, o.transform.localPosition.y);
			return;
		}

		o.transform.localPosition = new Vector3 (0f, o.transform.localPosition.y);

		ResourceLoader resourceLoader = ResourceLoader.instance;
		ChesspieceRow chessRow = o.GetComponent<ChesspieceRow> ();

		int fromIndex = rowIndex * 5;
		// For row 2 of 12 pieces, fromIndex is 10 and toIndex 12, so slots 0 and 1 show pieces and
		// slots 2 to 4 are hidden.
		int toIndex = Mathf.Min (fromIndex + 5, sortedList.Count);

		DisplayChessman chessman;
		for (int i=fromIndex, j=0; i<fromIndex+5; i++, j++) {
			chessman = chessRow.chesspieces [j];
			if (i >= toIndex) {
				chessman.hiddenLayout ();
			}
			else {
				chessman.useData (resourceLoader.getChessmanData (sortedList [i].chessId), sortedList [i]);
				chessman.handLayout ();
				// Every shown slot uses the same handler, which reads the piece back from the
				// DisplayChessman it was clicked on.
				chessman.uiEventHandler.setHandler(handler);
			}
		}
	}

	public void showChessmanDialog(BoxData.ChessData chessData, ChessmanData chessmanData) {
		LobbyManager lm = LobbyManager.instance;
		DCLocalization localization = DCLocalization.instance;

		ButtonInfo detailButton = new ButtonInfo ();
		detailButton.buttonText = localization.Get ("dialog_detail_info");
		detailButton.callback = delegate {
			lm.detailPanel.showDetail(chessmanData);
			lm.dialogController.hideTopDialog ();
		};

		ButtonInfo favorButton = new ButtonInfo ();
		// The button offered depends on the piece's favorite flag at the moment the dialog opens.
		if (chessData.favorite) {
			favorButton.buttonText = localization.Get ("dialog_btn_remove_favor");
			favorButton.buttonColor = Dialog.ButtonColor.Red;
			favorButton.callback = delegate {
				removeFavor (chessData);
			};
		}
		else {
			favorButton.buttonText = localization.Get ("dialog_btn_set_favor");
			favorButton.callback = delegate{
				setFavor (chessData);
			};
		}

		List<ButtonInfo> buttons = new List<ButtonInfo> ();
		buttons.Add (detailButton);
		buttons.Add (favorButton);
		buttons.Add (lm.dialogController.okThenCloseButton ("dialog_btn_close"));

		lm.dialogController.showLargeDialog (chessmanData, chessmanData.dialogTitleText (), buttons);
	}

	public void onClickSort () {
		LobbyManager lm = LobbyManager.instance;
		DCLocalization localization = DCLocalization.instance;

		string[] sortings = FilterData.getChessmanSortingNames (localization);
		int currentSorting = (int)FilterData.readSorting ("sort box", FilterData.ChessSorting.RarityDesc);

		ButtonInfo okButton = new ButtonInfo ();
		okButton.buttonText = localization.Get ("dialog_btn_ok");
		okButton.callback = delegate{
			// The chosen sorting is the name of the active toggle in group 1, parsed as an integer
			// and cast to ChessSorting; a non-numeric name throws here.
			int sortingValue = int.Parse (UIToggle.GetActiveToggle (1).name);
			// Rebuilds the list only when the sorting changed.
			if (sortingValue != currentSorting) {
				FilterData.writeSorting ("sort box", (FilterData.ChessSorting)sortingValue);
				initWrap ();
			}
			lm.dialogController.hideTopDialog ();
		};

		List<ButtonInfo> buttons = new List<ButtonInfo>() { okButton };

		lm.dialogController.showLargeDialogWithRadioGroup (localization.Get ("dialog_title_sorting"), sortings, currentSorting, buttons);
	}

	private void sortBox () {
		clearList ();
		FilterData.ChessSorting sorting = FilterData.readSorting ("sort box", FilterData.ChessSorting.RarityDesc);
		sortedList = FilterData.sortChesspieces (boxData.vChesspieces, sorting);
	}

	private void clearList () {
		if (sortedList != null) sortedList.Clear ();
	}

	private void setFavor(BoxData.ChessData chessData) {
		// The flag is set on the same ChessData object held in sortedList, so refreshing the wrap
		// list shows the change without resorting. Storage is written at once, while the server
		// sync waits for leave.
		chessData.favorite = true;
		boxFavor.addChesspiece (chessData._id);
		DCIo.instance.writePersistentData ("d_6", boxFavor);
		wrapContent.wrapContent (true);

		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.hideTopDialog ();
	}

	private void removeFavor(BoxData.ChessData chessData) {
		chessData.favorite = false;
		boxFavor.removeChesspiece (chessData._id);
		DCIo.instance.writePersistentData ("d_6", boxFavor);
		wrapContent.wrapContent (true);

		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.hideTopDialog ();
	}

	private void saveBeforeLeave () {
		isLeaveOK = false;

		// Only changed favor data is sent; otherwise the leave goes on at once.
		if (boxFavor.isChanged) {
			LobbyManager lm = LobbyManager.instance;
			lm.dialogController.showConnecting ();
			BoxPostman.instance.updateBoxFavor (boxFavor, leaveOK, handleUpdateBoxFavorError);
		}
		else {
			leaveOK ();
		}
	}

	private void leaveOK() {
		LobbyManager.instance.dialogController.hideConnectionDialog ();
		isLeaveOK = true;
	}

	private void handleUpdateBoxFavorError (ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		// On this server code the stored favor data is rebuilt from the current box, saved, and
		// the leave goes on. Other errors offer a retry of the save or a cancel that leaves
		// without saving.
		if (ServerConnection.MatchErrorCode (40203, code)) {
			boxFavor = new BoxFavorData ();
			boxFavor.displayId = PlayerPostman.instance.getDisplayId ();
			boxFavor.initWithBox (PlayerPostman.instance.playerData._box);
			DCIo.instance.writePersistentData ("d_6", boxFavor);
			leaveOK ();
		}
		else {
			LobbyManager lm = LobbyManager.instance;
			lm.handleError (errorCode, code, errorMessage, saveBeforeLeave, leaveOK);
		}
	}
}
