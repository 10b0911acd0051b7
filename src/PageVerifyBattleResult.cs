using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Settles the battle saved under "d_2": the server verifies its result and gives its rewards,
/// which are shown, and the record is removed, as it is when the server already has the result.
/// Then the stranger who fought as companion is offered as a friend, else the default page
/// follows. Cancelling after an error keeps the record for the next lobby start.
/// </summary>
public class PageVerifyBattleResult : LobbyPage {
	BattlefieldData battlefieldData;

	public override string getPageName() {
		return "verify battle result";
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
		battlefieldData = DCIo.instance.readPersistentData<BattlefieldData>("d_2");
		verify();
		yield break;
	}

	void verify() {
		LobbyManager.instance.dialogController.showConnecting();
		MissionPostman.instance.verifyBattleResult(battlefieldData, didVerify, handleVerifyError);
	}

	/// <summary>
	/// The rewards of every kind are shown together: exp, coin and gem in one dialog, then the
	/// pieces won, if any.
	/// </summary>
	void didVerify(Dictionary<string, RewardData> rewards) {
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		DCIo.instance.removePersistentData("d_2");
		lm.topFrame.updatePlayerInfo(PlayerPostman.instance.playerData);

		int exp = 0, coin = 0, gem = 0;
		List<string> chesspieces = new List<string>();
		if (rewards != null) {
			foreach (RewardData reward in rewards.Values) {
				exp += reward.exp;
				coin += reward.coin;
				gem += reward.gem;
				if (reward.chesspieces != null) {
					chesspieces.AddRange(reward.chesspieces);
				}
			}
		}
		string message = l10n.Get("dialog_msg_battle_reward").Replace("{exp}", exp.ToString())
			.Replace("{coin}", coin.ToString("N0")).Replace("{gem}", gem.ToString());
		string title = l10n.Get(battlefieldData.status == BattlefieldData.BattleStatus.Win ? "dialog_ttl_battle_win" : "dialog_ttl_battle_lose");

		ButtonInfo okButton = new ButtonInfo();
		okButton.buttonText = l10n.Get("dialog_btn_ok");
		okButton.callback = delegate() {
			lm.dialogController.hideTopDialogThen(delegate() {
				if (chesspieces.Count > 0) {
					showChesspieces(chesspieces);
				} else {
					goOn();
				}
			});
		};
		List<ButtonInfo> buttons = new List<ButtonInfo>() { okButton };
		lm.dialogController.hideConnectionDialogThen(delegate() {
			lm.dialogController.showMediumDialog(title, message, buttons);
		});
	}

	void showChesspieces(List<string> chesspieces) {
		LobbyManager lm = LobbyManager.instance;
		ButtonInfo okButton = new ButtonInfo();
		okButton.buttonText = DCLocalization.instance.Get("dialog_btn_ok");
		okButton.callback = delegate() {
			lm.dialogController.hideTopDialogThen(goOn);
		};
		lm.dialogController.showLargeDialogWithChest(chesspieces, new List<ButtonInfo>() { okButton });
	}

	void handleVerifyError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		LobbyManager lm = LobbyManager.instance;
		if (ServerConnection.MatchErrorCode((int)MissionPostman.ErrorCode.ResultDoneBefore, code)) {
			DCIo.instance.removePersistentData("d_2");
			lm.dialogController.hideConnectionDialogThen(goOn);
		} else {
			lm.handleError(errorCode, code, errorMessage, verify, delegate() {
				lm.changePage(lm.defaultPage);
			});
		}
	}

	void goOn() {
		LobbyManager lm = LobbyManager.instance;
		PlayerInfoData stranger = battlefieldData.stranger;
		battlefieldData = null;
		if (stranger != null) {
			Dictionary<string, object> param = new Dictionary<string, object>();
			param.Add("stranger", stranger);
			lm.changePage(lm.getPage("ask friend"), param);
		} else {
			lm.changePage(lm.defaultPage);
		}
	}
}
