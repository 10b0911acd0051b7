/*
 * Lists the player's messages and drives what each can do. Entering shows an empty list and
 * fetches the box; tapping a row stores openMessage and either shows it or, if unread, first marks
 * it read on the server. The dialog for openMessage offers delete and, for friend requests,
 * confirm. Fetch, read and delete each record themselves in lastRequest before sending, so the
 * shared error handler retries the right one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The message box. Opening an unread message first reads it on the server, which hands out what
/// it carries, and the box is fetched anew next time. A friend request can be confirmed there, and
/// any message deleted.
/// </summary>
public class PageMessages : LobbyPage {
	public DCWrapContent wrapContent;

	/// <summary>
	/// Starts empty rather than null so the row callback's bounds check works before any reply
	/// arrives.
	/// </summary>
	MessageData[] messages = new MessageData[0];
	/// <summary>
	/// The message whose dialog is open; read, confirm and delete all act on it.
	/// </summary>
	MessageData openMessage;
	/// <summary>
	/// The message request last sent, which an error offers to retry.
	/// </summary>
	EventDelegate.Callback lastRequest;

	public override string getPageName() {
		return "messages";
	}

	public override bool canChangeToNews() {
		return true;
	}

	public override LobbyBottomFrame.TabNames tabName() {
		return LobbyBottomFrame.TabNames.Friends;
	}

	public override bool isTabEnabled() {
		return true;
	}

	public override bool isTabHidden() {
		return false;
	}

	public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param) {
		// Passing null draws an empty list until the server answers.
		showMessages(null);
		getMessageData();
		lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_messages"), LobbyTitleBar.Size.Normal, delegate() {
			lm.changePage(lm.getPage("mid social"));
		});
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());
	}

	public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
		openMessage = null;
		lm.hideTitleBar();
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640, 0)).waitTweener());
	}

	void getMessageData() {
		lastRequest = getMessageData;
		LobbyManager.instance.dialogController.showConnecting();
		MessagePostman.instance.getMessageData(didGetMessageData, handleMessageError);
	}

	void didGetMessageData(MessageBoxData box) {
		LobbyManager.instance.dialogController.hideConnectionDialog();
		showMessages(box);
	}

	void showMessages(MessageBoxData box) {
		// A missing box and a box with a null messages array both become an empty array, so
		// messages is never null here.
		messages = box != null && box.messages != null ? box.messages : new MessageData[0];
		wrapContent.rowCount = messages.Length;
		wrapContent.onUpdateItem = onUpdateWrapItem;
		wrapContent.Start();
	}

	/// <summary>
	/// A message from a player shows their support leader; one from the game, the game's icon.
	/// </summary>
	void onUpdateWrapItem(GameObject o, int index, int rowIndex) {
		if (rowIndex < 0 || rowIndex >= messages.Length) return;

		DCLocalization l10n = DCLocalization.instance;
		MessageData message = messages[rowIndex];
		LobbyAvatarButton button = o.GetComponent<LobbyAvatarButton>();
		button.useDisplayChessman(getSenderData(message), null);
		button.subjectLabel.text = message.getSubject(l10n);
		// The localized pattern is spliced into a composite format, so a pattern of yyyy-MM-dd
		// becomes {0:yyyy-MM-dd}, applied to the creation time converted to local time.
		button.dateLabel.text = string.Format("{0:" + l10n.Get("news_time_format") + "}", message.createAt.ToLocalTime());
		button.rankLabel.text = string.Empty;
		// A message with no sender shows no name and, through getSenderData, no leader.
		button.commentLabel.text = message.sendFrom != null ? message.sendFrom.playerName : string.Empty;
		button.setStateIcon(message.isRead ? StateIconStyle.None : StateIconStyle.New);
		button.onClickButton = delegate(LobbyMidButton b) {
			LobbyManager.instance.playConfirmSound();
			openMessage = message;
			// Read messages open straight away; unread ones go to the server first, and the dialog
			// opens once the read succeeds.
			if (message.isRead) {
				showMessage();
			} else {
				readMessage();
			}
		};
	}

	ChessmanData getSenderData(MessageData message) {
		if (message.sendFrom == null) {
			return null;
		}
		// The sender's support leader is looked up in the loaded chessman data to draw their
		// avatar.
		return ResourceLoader.instance.getChessmanData(message.sendFrom.getSupportLeader());
	}

	void readMessage() {
		lastRequest = readMessage;
		LobbyManager.instance.dialogController.showConnecting();
		MessagePostman.instance.firstReadMessage(openMessage, didReadMessage, handleMessageError);
	}

	void didReadMessage() {
		LobbyManager lm = LobbyManager.instance;
		lm.topFrame.updatePlayerInfo(PlayerPostman.instance.playerData);
		// The local copy is marked read so the row loses its New icon when the rows are redrawn
		// just below, without fetching the box now.
		openMessage.isRead = true;
		MessagePostman.instance.forceRefreshMessageData();
		wrapContent.wrapContent(true);
		lm.dialogController.hideConnectionDialogThen(showMessage);
	}

	void showMessage() {
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		List<ButtonInfo> buttons = new List<ButtonInfo>();

		// Only friend requests get the confirm button, which comes first; delete and close are
		// added after it for every message.
		if (openMessage.template == MessageData.MessageTemplate.RequestFriend) {
			ButtonInfo confirmButton = new ButtonInfo();
			confirmButton.buttonText = l10n.Get("dialog_btn_confirm_friend");
			confirmButton.buttonColor = Dialog.ButtonColor.Red;
			confirmButton.callback = confirmFriend;
			buttons.Add(confirmButton);
		}
		ButtonInfo deleteButton = new ButtonInfo();
		deleteButton.buttonText = l10n.Get("dialog_btn_delete");
		deleteButton.callback = deleteMessage;
		buttons.Add(deleteButton);
		buttons.Add(lm.dialogController.okThenCloseButton("dialog_btn_close"));

		lm.dialogController.showLargeDialog(getSenderData(openMessage), openMessage.getSubject(l10n), openMessage.getContent(l10n), buttons);
	}

	void confirmFriend() {
		LobbyManager.instance.dialogController.showConnecting();
		RelationshipPostman.instance.confirmFriendRequest(openMessage._id, didConfirmFriend, handleConfirmFriendError);
	}

	/// <summary>
	/// The box is fetched again once the message is closed, as the server may have changed it.
	/// </summary>
	void didConfirmFriend() {
		LobbyManager lm = LobbyManager.instance;
		MessagePostman.instance.forceRefreshMessageData();
		ButtonInfo okButton = new ButtonInfo();
		okButton.buttonText = DCLocalization.instance.Get("dialog_btn_ok");
		okButton.callback = delegate() {
			lm.dialogController.hideConnectionDialogThen(delegate() {
				// After OK, the connecting dialog and then the message dialog close before the box
				// is fetched again.
				lm.dialogController.hideTopDialogThen(getMessageData);
			});
		};
		lm.dialogController.showConnectionMessage(DCLocalization.instance.Get("dialog_msg_confirm_friend_ok"), new List<ButtonInfo>() { okButton });
	}

	void handleConfirmFriendError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		LobbyManager lm = LobbyManager.instance;
		// Three known refusals each map to a message shown with a close button; any other code
		// goes to the general handler with confirmFriend as the retry.
		string messageKey = null;
		if (ServerConnection.MatchErrorCode((int)RelationshipPostman.ErrorCode.ConfirmTargetFriendFull, code)) {
			messageKey = "dialog_msg_confirm_target_friend_full";
		} else if (ServerConnection.MatchErrorCode((int)RelationshipPostman.ErrorCode.ConfirmAlreadyFriend, code)) {
			messageKey = "dialog_msg_invite_already_friend";
		} else if (ServerConnection.MatchErrorCode((int)RelationshipPostman.ErrorCode.ConfirmPlayerFriendFull, code)) {
			messageKey = "dialog_msg_friend_full";
		}

		if (messageKey != null) {
			List<ButtonInfo> buttons = new List<ButtonInfo>() { lm.dialogController.connectionOKThenCloseButton() };
			lm.dialogController.showConnectionMessage(DCLocalization.instance.Get(messageKey), buttons);
		} else {
			lm.handleError(errorCode, code, errorMessage, confirmFriend, lm.dialogController.hideConnectionDialog);
		}
	}

	void deleteMessage() {
		lastRequest = deleteMessage;
		LobbyManager.instance.dialogController.showConnecting();
		MessagePostman.instance.deleteMessage(openMessage._id, didDeleteMessage, handleMessageError);
	}

	void didDeleteMessage(MessageBoxData box) {
		LobbyManager lm = LobbyManager.instance;
		// The deleted message is gone, so openMessage is cleared and the list is redrawn from the
		// box the server sent back.
		openMessage = null;
		showMessages(box);
		// Closes the connecting dialog, then the message dialog beneath it.
		lm.dialogController.hideConnectionDialogThen(lm.dialogController.hideTopDialog);
	}

	void handleMessageError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		LobbyManager lm = LobbyManager.instance;
		// Retries whichever of fetch, read or delete was sent last; confirmFriend has its own
		// handler and never sets lastRequest.
		lm.handleError(errorCode, code, errorMessage, lastRequest, lm.dialogController.hideConnectionDialog);
	}
}
