/*
 * Runs the path from a mission list to the battle scene. Entering reads the chosen group from the
 * missions page and lists its computed missions. Choosing one checks stamina, records it as the
 * current mission on that page, and either sends the play request at once or first fetches
 * companions and swaps the mission list for a companion list. The chosen companion, if any, is
 * stored in companion and sent with the request; the reply saves the battle and enters play. Both
 * lists share one area, so only one wrap is active at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The missions of the group chosen on the missions page. A mission needs the stamina it costs;
/// then, but for puzzle missions, the player picks a companion among friends and strangers, which
/// are kept apart and marked as such. The server starts the mission, the battle is saved under
/// "d_2" with the stranger, if any, and the battle scene loads, paying the stamina.
/// </summary>
public class PageSubMissions : LobbyPage {
	public DCWrapContent missionWrap;
	public DCWrapContent companionWrap;

	/// <summary>
	/// The missions page holds the chosen group, mission type and current mission; this page reads
	/// and writes them there.
	/// </summary>
	PageMissions missionsPage;
	PlayerMissionData.MissionGroupData groupData;
	PlayerMissionData.MissionData[] missions;
	List<RelationshipData.CompanionData> companions;
	/// <summary>
	/// Null for puzzle missions or before a companion is picked; requestPlayMission sends the
	/// shorter request while it is null.
	/// </summary>
	RelationshipData.CompanionData companion;

	public override string getPageName() {
		return "sub missions";
	}

	public override bool canChangeToNews() {
		return true;
	}

	public override LobbyBottomFrame.TabNames tabName() {
		return LobbyBottomFrame.TabNames.Dungeon;
	}

	public override bool isTabEnabled() {
		return true;
	}

	public override bool isTabHidden() {
		return false;
	}

	public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param) {
		missionsPage = lm.getPage("missions") as PageMissions;
		groupData = missionsPage.getCurrentGroupData();
		missions = groupData.getComputedMissionData();
		showMissions();
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());
	}

	public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
		missions = null;
		companions = null;
		lm.hideTitleBar();
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640, 0)).waitTweener());
	}

	void showMissions() {
		LobbyManager lm = LobbyManager.instance;
		NGUITools.SetActiveSelf(companionWrap.gameObject, false);
		NGUITools.SetActiveSelf(missionWrap.gameObject, true);
		missionWrap.rowCount = missions.Length;
		missionWrap.onUpdateItem = onUpdateMissionItem;
		missionWrap.Start();
		// The title's back action returns to the missions page; the companion list uses
		// showMissions as its back action instead.
		lm.showTitleBar(DCLocalization.instance.Get(groupData.groupName), LobbyTitleBar.Size.Long, delegate() {
			lm.changePage(lm.getPage("missions"));
		});
	}

	/// <summary>
	/// A row shows the mission's name, its mark and the stamina it costs.
	/// </summary>
	void onUpdateMissionItem(GameObject o, int index, int rowIndex) {
		if (rowIndex < 0 || rowIndex >= missions.Length) return;

		DCLocalization l10n = DCLocalization.instance;
		PlayerMissionData.MissionData mission = missions[rowIndex];
		MidMissionButton button = o.GetComponent<MidMissionButton>();
		button.mainLabel.text = l10n.Get(mission.missionName);
		// The mark comes from MissionPostman by mission type, group and mission id, cast straight
		// to a StateIconStyle.
		button.setStateIcon(button.stateIcon, (StateIconStyle)MissionPostman.instance.getMissionTag(
			missionsPage.getCurrentMissionType(), groupData.groupId, mission.missionId));
		button.eventNameLabel.text = l10n.Get("lbl_mission_stamina").Replace("{num}", mission.stamina.ToString());
		NGUITools.SetActiveSelf(button.remainTimeLabel.gameObject, false);
		button.onClickButton = delegate(LobbyMidButton b) {
			chooseMission(mission);
		};
	}

	void chooseMission(PlayerMissionData.MissionData mission) {
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		// With 8 stamina and a mission costing 10, the player gets a choice of the gem page or
		// cancel, and nothing is recorded.
		if (lm.getCurrentStamina() < mission.stamina) {
			lm.playAlertSound();
			ButtonInfo gotoGemButton = new ButtonInfo();
			gotoGemButton.buttonText = l10n.Get("dialog_btn_goto_gem");
			gotoGemButton.callback = delegate() {
				lm.dialogController.hideTopDialogThen(delegate() {
					lm.changePage(lm.getPage("mid gem"));
				});
			};
			List<ButtonInfo> buttons = new List<ButtonInfo>() { gotoGemButton, lm.dialogController.okThenCloseButton("dialog_btn_cancel") };
			lm.dialogController.showMediumDialog(null, l10n.Get("dialog_msg_not_enough_stamina"), buttons);
			return;
		}

		lm.playConfirmSound();
		missionsPage.setCurrentMissionData(mission);
		// Cleared on every choice so a companion picked for an earlier mission is not sent with
		// this one.
		companion = null;
		if (missionsPage.getCurrentMissionType() == MissionPostman.MissionType.puzzle) {
			requestPlayMission();
		} else {
			getCompanions();
		}
	}

	void getCompanions() {
		LobbyManager.instance.dialogController.showConnecting();
		RelationshipPostman.instance.getCompanionCandidates(didGetCompanions, handleGetCompanionsError);
	}

	void didGetCompanions(RelationshipData.CompanionCandidates candidates) {
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.hideConnectionDialog();

		// Friends come first as given; each stranger is wrapped in its own CompanionData, marked
		// as a stranger and available, before the whole list is sorted.
		companions = new List<RelationshipData.CompanionData>(candidates.friends);
		for (int i = 0; i < candidates.strangers.Length; i++) {
			RelationshipData.CompanionData stranger = new RelationshipData.CompanionData();
			stranger.player = candidates.strangers[i];
			stranger.isStranger = true;
			stranger.available = true;
			companions.Add(stranger);
		}
		// Sorted in place using the "sort companion" setting, with Friend given as the fallback.
		FilterData.sortCompanions(companions, FilterData.readSorting("sort companion", FilterData.CompanionSorting.Friend));

		NGUITools.SetActiveSelf(missionWrap.gameObject, false);
		NGUITools.SetActiveSelf(companionWrap.gameObject, true);
		companionWrap.rowCount = companions.Count;
		companionWrap.onUpdateItem = onUpdateCompanionItem;
		companionWrap.Start();
		lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_companion"), LobbyTitleBar.Size.Normal, showMissions);
	}

	/// <summary>
	/// A companion not available yet is shown, but a tap on it only sounds the alert.
	/// </summary>
	void onUpdateCompanionItem(GameObject o, int index, int rowIndex) {
		if (rowIndex < 0 || rowIndex >= companions.Count) return;

		RelationshipData.CompanionData data = companions[rowIndex];
		CompanionButton button = o.GetComponent<CompanionButton>();
		button.applyData(data, data.isStranger);
		button.onClickButton = delegate(LobbyMidButton b) {
			if (b.isEnabled == false) {
				LobbyManager.instance.playAlertSound();
				return;
			}
			LobbyManager.instance.playConfirmSound();
			companion = data;
			requestPlayMission();
		};
	}

	void requestPlayMission() {
		LobbyManager.instance.dialogController.showConnecting();
		string missionType = missionsPage.getCurrentMissionType().ToString();
		string missionId = missionsPage.getCurrentMissionData().missionId;
		// Without a companion only type, group and mission go to the server; with one, their
		// display id and support leader are added.
		if (companion == null) {
			MissionPostman.instance.requestPlayMission(missionType, groupData.groupId, missionId, didPlayMission, handlePlayMissionError);
		} else {
			MissionPostman.instance.requestPlayMission(missionType, groupData.groupId, missionId,
				companion.player.displayId, companion.player.getSupportLeader(), didPlayMission, handlePlayMissionError);
		}
	}

	void didPlayMission(string battleId, DungeonData dungeonData) {
		LobbyManager lm = LobbyManager.instance;
		PlayerMissionData.MissionData mission = missionsPage.getCurrentMissionData();
		// Only a stranger is kept with the battle data; a friend companion is passed as null.
		PlayerInfoData stranger = companion != null && companion.isStranger ? companion.player : null;
		lm.saveBattleData(battleId, dungeonData, groupData, mission, stranger);
		lm.dialogController.hideConnectionDialogThen(delegate() {
			// The mission's stamina is handed over with the scene change, after the connecting
			// dialog has closed.
			lm.enterGamePlay(mission.stamina);
		});
	}

	void handleGetCompanionsError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		LobbyManager lm = LobbyManager.instance;
		// A failed companion fetch retries the fetch itself; the mission choice stays recorded on
		// the missions page.
		lm.handleError(errorCode, code, errorMessage, getCompanions, lm.dialogController.hideConnectionDialog);
	}

	void handlePlayMissionError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		LobbyManager lm = LobbyManager.instance;
		// Retries the play request with the current mission and whatever companion is stored.
		lm.handleError(errorCode, code, errorMessage, requestPlayMission, lm.dialogController.hideConnectionDialog);
	}
}
