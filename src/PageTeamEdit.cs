using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Edits one team of the box: a tap on a box piece puts it in the team, a tap on a team piece
/// takes it out. A leader replaces the team's leader if the player's rank allows it; a member
/// joins while the team has room and fewer copies of its chessman than the chessman's limit. The
/// edit is kept until onClickSave sends it; onClickNextTeam shows the next team and
/// onClickSelectTeam makes the team shown the one played. Params: "uiTeamIndex" (int) opens that
/// team, else the selected one; "adapter" (ITeamEditAdapter) guides a tutorial through it.
/// </summary>
public class PageTeamEdit : LobbyPage {
	public DCWrapContent wrapContent;
	public UILabel teamLabel;
	/// <summary>
	/// Slot 0 holds the leader, the next Constants.MaxTeamNumber the members in order, laid out by
	/// TeamMemberInEdit.
	/// </summary>
	public List<TeamMemberInEdit> slots;

	int uiTeamIndex;
	BoxData.ChessData leader;
	List<BoxData.ChessData> members = new List<BoxData.ChessData>();
	List<BoxData.ChessData> sortedList;
	UEHTeamEditChessman handler = new UEHTeamEditChessman();
	ITeamEditAdapter adapter;

	public override string getPageName() {
		return "team edit";
	}

	public override bool canChangeToNews() {
		return adapter == null;
	}

	public override LobbyBottomFrame.TabNames tabName() {
		return LobbyBottomFrame.TabNames.Team;
	}

	public override bool isTabEnabled() {
		return true;
	}

	public override bool isTabHidden() {
		return false;
	}

	public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param) {
		adapter = param.getParam("adapter") as ITeamEditAdapter;
		object teamIndex = param.getParam("uiTeamIndex");
		uiTeamIndex = teamIndex != null ? (int)teamIndex : PlayerPostman.instance.playerData._box.selectedTeam;

		loadTeam();
		lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_team_edit"), LobbyTitleBar.Size.Normal, onClickBackButton);
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());

		if (adapter != null) {
			adapter.pageReady();
		}
	}

	public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
		adapter = null;
		members.Clear();
		sortedList = null;
		lm.hideTitleBar();
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640, 0)).waitTweener());
		ResourceLoader.instance.releaseChessmanAtlasCache();
	}

	public void toggleChessman(BoxData.ChessData chessData, ChessmanData chessmanData) {
		LobbyManager lm = LobbyManager.instance;
		int memberIndex = members.FindIndex(m => m._id == chessData._id);
		int selectedSlot;

		if (memberIndex >= 0) {
			lm.playCancelSound();
			slots[memberIndex + 1].unselectEffect();
			members.RemoveAt(memberIndex);
			selectedSlot = -1;
		} else if (chessmanData.type == Chessman.ChessmanType.Leader) {
			if (leader._id == chessData._id || chessmanData.rankLimit > PlayerPostman.instance.playerData.rank) {
				lm.playAlertSound();
				return;
			}
			lm.playConfirmSound();
			leader = chessData;
			selectedSlot = 0;
		} else if (members.Count >= Constants.MaxTeamNumber || (chessmanData.limit >= 0 && countInTeam(chessmanData) >= chessmanData.limit)) {
			lm.playAlertSound();
			return;
		} else {
			lm.playConfirmSound();
			members.Add(chessData);
			selectedSlot = members.Count;
		}

		showTeam();
		if (selectedSlot >= 0) {
			slots[selectedSlot].selectEffect();
		}
	}

	/// <summary>
	/// The adapter may refuse the members; the team is sent with its leader and members by id.
	/// </summary>
	public void onClickSave() {
		List<string> memberIds = members.ConvertAll(m => m._id);
		if (adapter != null && adapter.verifyTeam(memberIds) == false) {
			return;
		}
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.showConnecting();
		TeamPostman.instance.editTeam(uiTeamIndex, leader._id, memberIds.ToArray(), didSaveTeam, handleSaveTeamError);
	}

	public void onClickClear() {
		if (adapter != null) {
			adapter.onClickClearButton();
			return;
		}
		members.Clear();
		showTeam();
	}

	/// <summary>
	/// An edit not saved is dropped.
	/// </summary>
	public void onClickNextTeam() {
		uiTeamIndex = (uiTeamIndex + 1) % PlayerPostman.instance.playerData._box.teams.Length;
		loadTeam();
	}

	public void onClickSelectTeam() {
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.showConnecting();
		TeamPostman.instance.changeSelectedTeam(uiTeamIndex, didSelectTeam, handleSelectTeamError);
	}

	void onClickBackButton() {
		if (adapter != null) {
			adapter.onClickBackButton();
			return;
		}
		LobbyManager lm = LobbyManager.instance;
		lm.changePage(lm.defaultPage);
	}

	void loadTeam() {
		BoxData box = PlayerPostman.instance.playerData._box;
		BoxData.TeamData team = box.teams[uiTeamIndex];
		leader = team.leader;
		members = new List<BoxData.ChessData>(team.member);
		sortedList = FilterData.sortChesspieces(box.vChesspieces, FilterData.readSorting("sort edit", FilterData.ChessSorting.RarityDesc));

		wrapContent.rowCount = Mathf.CeilToInt(sortedList.Count / 5f);
		wrapContent.onUpdateItem = onUpdateWrapItem;
		wrapContent.Start();
		showTeam();
	}

	/// <summary>
	/// Lays the team into its slots, and marks the box pieces in it.
	/// </summary>
	void showTeam() {
		DCLocalization l10n = DCLocalization.instance;
		teamLabel.text = l10n.Get("lbl_team_number").Replace("{num}", (uiTeamIndex + 1).ToString());
		if (uiTeamIndex == PlayerPostman.instance.playerData._box.selectedTeam) {
			teamLabel.text += l10n.Get("lbl_team_selected");
		}

		for (int i = 0; i < slots.Count; i++) {
			BoxData.ChessData chessData = i == 0 ? leader : (i <= members.Count ? members[i - 1] : null);
			if (chessData == null) {
				slots[i].chessman.hiddenLayout();
				continue;
			}
			slots[i].chessman.useData(ResourceLoader.instance.getChessmanData(chessData.chessId), chessData);
			slots[i].moveTo(i, 0, 0);
			slots[i].chessman.uiEventHandler.setHandler(handler);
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
			string id = sortedList[i]._id;
			if (leader._id == id || members.Exists(m => m._id == id)) {
				chessman.setLabel(DCLocalization.instance.Get("lbl_in_team"), Constants.ChessmanLabelMarkedColor);
			}
		}
	}

	int countInTeam(ChessmanData chessmanData) {
		string chessId = chessmanData.getChessId();
		return members.FindAll(m => ChessmanData.getChessId(m.chessId) == chessId).Count;
	}

	void didSaveTeam() {
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.hideConnectionDialogThen(delegate() {
			if (adapter != null) {
				adapter.saveOK();
			}
		});
	}

	void handleSaveTeamError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		LobbyManager lm = LobbyManager.instance;
		lm.handleError(errorCode, code, errorMessage, onClickSave, lm.dialogController.hideConnectionDialog);
	}

	void didSelectTeam() {
		LobbyManager.instance.dialogController.hideConnectionDialog();
		showTeam();
	}

	void handleSelectTeamError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		LobbyManager lm = LobbyManager.instance;
		lm.handleError(errorCode, code, errorMessage, onClickSelectTeam, lm.dialogController.hideConnectionDialog);
	}
}
