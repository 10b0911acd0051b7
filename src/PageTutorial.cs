/*
 * A lobby page that lists five tutorials and starts the chosen one. On entry, a stored "finished
 * tutorial" value that parses as an integer is first reported to the server. The page then waits
 * until that reply is handled before building the list; otherwise it builds the list at once.
 * Tutorials 0 and 1 launch by name. Tutorial 2 needs a first leader accepted by the server before
 * team edit opens. Tutorials 3 and 4 open the poke or smelt page with a tutorial adapter; if
 * player data shows the step already done, they report it as finished instead.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Quaritix;

public class PageTutorial : LobbyPage {
	public DCWrapContent wrapContent;

	enum ConnectionState {
		Connecting,
		OK,
	};

	SelectFirstLeaderPanel selectFirstLeaderPanel;
	/// <summary>
	/// Kept between the panel's confirmation and the server request, so a retry sends the same id.
	/// </summary>
	string selectedLeaderId;

	/// <summary>
	/// enter polls this every frame; in this class only didRequestFinish sets it to OK.
	/// </summary>
	ConnectionState connectionState;
	/// <summary>
	/// The index that requestFinishTutorial sends. It comes from the stored value on entry, or from
	/// gotoTutorial for steps 3 and 4.
	/// </summary>
	int lastFinishedIndex;

	public override string getPageName() {
		return "tutorial menu";
	}

	public override bool canChangeToNews() {
		return false;
	}

	public override bool isTabEnabled() {
		return false;
	}

	public override bool isTabHidden() {
		return false;
	}

	public override LobbyBottomFrame.TabNames tabName() {
		return LobbyBottomFrame.TabNames.None;
	}

	public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param) {
		string buf = DataCenter.DefaultCenter().getData("finished tutorial", null) as string;
		// A missing or non-numeric stored value fails the parse, so no report is sent.
		if (int.TryParse(buf, out lastFinishedIndex)) {
			connectionState = ConnectionState.Connecting;
			requestFinishTutorial();
			while (connectionState == ConnectionState.Connecting) yield return null;

		} else {
			initWrap();
		}

		// A null callback gives the title bar its decoration icon and no back action.
		lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_tutorial_menu"), LobbyTitleBar.Size.Normal, null);
		var t = lm.tweenObjectPosition(gameObject, Vector3.zero);
		yield return lm.StartCoroutine(t.waitTweener());
	}

	public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
		lm.hideTitleBar();
		var t = lm.tweenObjectPosition(gameObject, new Vector3(640, 0));
		yield return lm.StartCoroutine(t.waitTweener());
	}

	private void initWrap() {
		// Five fixed rows, one per tutorial. onUpdateItem fills each row as the wrap content asks
		// for it.
		wrapContent.rowCount = 5;
		wrapContent.onUpdateItem = onUpdateItem;
		wrapContent.Start();
	}

	private void onUpdateItem(GameObject o, int index, int rowIndex) {
		// Rows outside 0 to rowCount - 1 get no data.
		if (rowIndex < 0 || rowIndex >= wrapContent.rowCount) return;

		var achievementData = PlayerPostman.instance.playerData._achievement;
		var nextTutorialIndex = achievementData.getNextTutorialIndex();
		// Rows are reversed: row 0 shows tutorial 4 and row 4 shows tutorial 0.
		var realIndex = 4 - rowIndex;

		var b = o.GetComponent<MidTutorialButton>();
		b.setTutorialIndex(nextTutorialIndex, realIndex);
		b.onClickButton = onClickButton;
	}

	private void onClickButton(LobbyMidButton button) {
		var b = button as MidTutorialButton;
		// A disabled button, whether cleared or not yet reached, only plays the alert sound.
		if (b.isEnabled) {
			NGUITools.PlaySound(LobbyManager.instance.audioClipConfirm);
			gotoTutorial(b.getTutorialIndex());
		} else {
			NGUITools.PlaySound(LobbyManager.instance.audioClipAlert);
		}
	}

	private void gotoTutorial(int tutorialIndex) {
		var lm = LobbyManager.instance;
		var playerData = PlayerPostman.instance.playerData;

		// Branches that stay on this page release the block. Branches that launch a tutorial or
		// change page leave it in place.
		lm.blockUI();

		switch (tutorialIndex) {
		case 0:
			lm.enterTutorial("tutorial 1");
			break;

		case 1:
			lm.enterTutorial("tutorial 2");
			break;

		case 2:
			// Without a first leader, a guide dialog leads to leader selection. Team edit opens
			// only after the server accepts the choice.
			if (playerData._achievement.firstLeaderSelected) {
				gotoTeamEdit();

			} else {
				lm.releaseUI();
				showSelectLeaderDialog();
			}

			break;

		case 3:
			// If the poke step is already done, step 3 is reported as finished instead of being
			// replayed.
			if (playerData._achievement.firstPokeFinished) {
				lm.releaseUI();
				lastFinishedIndex = 3;
				requestFinishTutorial();

			} else {
				gotoPoke();
			}

			break;

		case 4:
			bool isSmelted = this.isSmelted(playerData);
			if (isSmelted) {
				lm.releaseUI();
				lastFinishedIndex = 4;
				requestFinishTutorial();
	
			} else {
				gotoSmelt();
			}
			break;

		default:
			lm.releaseUI();
			break;
		}
	}

	void showFinishDialog(RewardData reward) {
		var lm = LobbyManager.instance;
		var lo = DCLocalization.instance;

		// A null reward skips the reward dialog and goes straight to the progress check.
		if (reward == null) {
			checkTutorialProgress();
			return;
		}

		var playerData = PlayerPostman.instance.playerData;
		lm.topFrame.updateGem(playerData.gem);
		lm.topFrame.updateCoin(playerData.coin);

		var buttonInfo = new ButtonInfo();
		buttonInfo.buttonText = lo.Get("dialog_btn_ok");
		buttonInfo.callback = checkTutorialProgress;

		var buttonList = new List<ButtonInfo>();
		buttonList.Add(buttonInfo);

		var message = lo.Get("tutorial_msg_finish");
		// The gem count is inserted plain, while the coin count gets digit grouping.
		message = message.Replace("{gem}", reward.gem.ToString());
		message = message.Replace("{coin}", reward.coin.ToString("N0"));

		var dialog = lm.dialogController.showLargeDialog(null,
			lo.Get("tutorial_guide"), message, buttonList);
		dialog.portraitChessman.useTutorialGuide();
	}

	void checkTutorialProgress() {
		var lm = LobbyManager.instance;
		var lo = DCLocalization.instance;

		// A non-negative next index means tutorials remain, so only the top dialog closes. A
		// negative one adds the all-finished dialog, whose OK button moves to the news page.
		if (PlayerPostman.instance.playerData._achievement.getNextTutorialIndex() >= 0) {
			lm.dialogController.hideTopDialog();

		} else {
			lm.dialogController.hideTopDialog();
			var buttonInfo = new ButtonInfo();
			buttonInfo.buttonText = lo.Get("dialog_btn_ok");
			buttonInfo.callback = delegate() {
				lm.dialogController.hideTopDialogThen(changeToNewsPage);
			};

			var buttonList = new List<ButtonInfo>();
			buttonList.Add(buttonInfo);

			var dialog = lm.dialogController.showLargeDialog(null,
				lo.Get("tutorial_guide"), lo.Get("tutorial_msg_finish_all"), buttonList);
			dialog.portraitChessman.useTutorialGuide();
		}
	}

	void changeToNewsPage() {
		var lm = LobbyManager.instance;
		lm.changePage(lm.getPage("news"));
	}

	void showSelectLeaderDialog() {
		var lm = LobbyManager.instance;
		var lo = DCLocalization.instance;

		var buttonInfo = new ButtonInfo();
		buttonInfo.buttonText = lo.Get("dialog_btn_next");
		buttonInfo.callback = delegate() {
			lm.dialogController.hideTopDialogThen(delegate() {
				StartCoroutine(startSelectLeader());
			});
		};

		var buttonList = new List<ButtonInfo>();
		buttonList.Add(buttonInfo);

		var dialog = lm.dialogController.showLargeDialog(null,
			lo.Get("tutorial_guide"), lo.Get("tutorial_3_select_leader"), buttonList);
		dialog.portraitChessman.useTutorialGuide();
	}

	IEnumerator startSelectLeader() {
		var lm = LobbyManager.instance;
		// Fades out, attaches the leader panel under the lobby manager's parent at unit scale,
		// then fades in. onSelectLeader receives the confirmed id.
		yield return lm.fadeout(0.6f);

		var obj = Instantiate(ResourceLoader.instance.getPrefab("Prefab/select leader panel")) as GameObject;
		obj.transform.parent = lm.transform.parent;
		obj.transform.localScale = Vector3.one;
		selectFirstLeaderPanel = obj.GetComponent<SelectFirstLeaderPanel>();
		selectFirstLeaderPanel.onConfirmLeader = onSelectLeader;

		yield return lm.fadein(1);
	}

	IEnumerator leaveSelectLeader() {
		var lm = LobbyManager.instance;
		yield return lm.fadeout(0.6f);

		// The panel is deactivated before Destroy, which Unity carries out later in the frame, so
		// it disappears at once.
		NGUITools.SetActiveSelf(selectFirstLeaderPanel.gameObject, false);
		Destroy(selectFirstLeaderPanel.gameObject);
		gotoTeamEdit();

		yield return lm.fadein(0.6f);
	}

	void gotoTeamEdit() {
		var lm = LobbyManager.instance;

		var param = new Dictionary<string, object>();
		// The team edit page receives team slot 0 and the adapter from the spawned tutorial 3
		// prefab.
		param.Add("uiTeamIndex", 0);

		var obj = Instantiate(ResourceLoader.instance.getPrefab("Prefab/tutorial 3")) as GameObject;
		obj.transform.parent = lm.transform.parent;
		obj.transform.localScale = Vector3.one;
		param.Add("adapter", obj.GetComponent<DCTutorial3>() as ITeamEditAdapter);

		lm.changePage(lm.getPage("team edit"), param);
	}

	void onSelectLeader(string leaderId) {
		selectedLeaderId = leaderId;
		requestSelectLeader();
	}

	void gotoPoke() {
		var lm = LobbyManager.instance;

		var param = new Dictionary<string, object>();

		var obj = Instantiate(ResourceLoader.instance.getPrefab("Prefab/tutorial 4")) as GameObject;
		obj.transform.parent = lm.transform.parent;
		obj.transform.localScale = Vector3.one;
		// The poke page gets its adapter from the spawned tutorial 4 prefab.
		param.Add("adapter", obj.GetComponent<DCTutorial4>() as IPokeAdapter);

		lm.changePage(lm.getPage("poke"), param);
	}

	void gotoSmelt() {
		var lm = LobbyManager.instance;

		var param = new Dictionary<string, object>();

		var obj = Instantiate(ResourceLoader.instance.getPrefab("Prefab/tutorial 5")) as GameObject;
		obj.transform.parent = lm.transform.parent;
		obj.transform.localScale = Vector3.one;
		// The smelt page gets its adapter from the spawned tutorial 5 prefab.
		param.Add("adapter", obj.GetComponent<DCTutorial5>() as ISmeltAdapter);

		lm.changePage(lm.getPage("smelt"), param);
	}

	/// <summary>
	/// Returns false as soon as any box piece has chess id "15", and true otherwise, including for
	/// an empty box.
	/// </summary>
	bool isSmelted(PlayerData playerData) {
		BoxData.ChessData ch = null;
		var box = playerData._box;
		for (int i = 0; i < box.vChesspieces.Length; i++) {
			ch = box.vChesspieces[i];
			if (ch.chessId == "15") {
				return false;
			}
		}
		return true;
	}

	// request

	void requestFinishTutorial() {
		var lm = LobbyManager.instance;
		// The connecting dialog stays until didRequestFinish closes it. Errors go to handleError
		// with this method as the retry.
		lm.dialogController.showConnecting();

		TutorialPostman.instance.finishTutorial(lastFinishedIndex,
			didRequestFinish,
			handleFinishError
		);
	}

	void didRequestFinish(RewardData reward) {
		var lm = LobbyManager.instance;

		// Once the connection dialog closes, the reward dialog shows, the enter loop is released
		// and the list is built.
		lm.dialogController.hideConnectionDialogThen(delegate() {
			showFinishDialog(reward);
			connectionState = ConnectionState.OK;
			initWrap();
		});
	}

	void handleFinishError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		var lm = LobbyManager.instance;
		lm.handleError(errorCode, code, errorMessage, requestFinishTutorial);
	}

	void requestSelectLeader() {
		var lm = LobbyManager.instance;
		lm.dialogController.showConnecting();

		TutorialPostman.instance.requestSetFirstLeader(selectedLeaderId,
			didSelectLeader,
			handleSelectLeaderError
		);
	}

	void didSelectLeader(PlayerData playerData) {
		var lm = LobbyManager.instance;
		lm.dialogController.hideConnectionDialog();
		// Once the server accepts the leader, the panel fades away and team edit opens.
		StartCoroutine(leaveSelectLeader());
	}

	void handleSelectLeaderError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		var lm = LobbyManager.instance;
		// Unlike the finish request, this also passes hideConnectionDialog to handleError.
		lm.handleError(errorCode, code, errorMessage, requestSelectLeader,
			lm.dialogController.hideConnectionDialog);
	}
}
