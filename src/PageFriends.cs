/*
 * Shows the player's friends in a scrolling list and lets one be removed. Entering clears the
 * list, draws it empty and asks the server for friends; the reply is sorted and the list redrawn.
 * Tapping a row stores that friend in openFriend and opens a dialog whose delete button sends the
 * removal for openFriend. A successful delete, or a reply that the player is no longer a friend,
 * closes the dialogs and fetches the list again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The friend list, in the order last chosen for friends. A friend opens to a dialog from which
/// they can be deleted; the list is then fetched again.
/// </summary>
public class PageFriends : LobbyPage {
	/// <summary>
	/// rowCount sets how many rows exist, and onUpdateItem is called to fill a row object for a
	/// given rowIndex.
	/// </summary>
	public DCWrapContent wrapContent;

	List<RelationshipData.CompanionData> friends = new List<RelationshipData.CompanionData>();
	/// <summary>
	/// The friend whose dialog is open; the delete request and the dialog title read it, and
	/// leaving the page clears it.
	/// </summary>
	RelationshipData.CompanionData openFriend;

	public override string getPageName() {
		return "friends";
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
		// Clearing first makes the list draw with no rows until the server answers, so rows from
		// an earlier visit are not shown.
		friends.Clear();
		showFriends();
		getFriendList();
		lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_friend"), LobbyTitleBar.Size.Normal, delegate() {
			lm.changePage(lm.getPage("mid social"));
		});
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());
	}

	public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
		openFriend = null;
		lm.hideTitleBar();
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640, 0)).waitTweener());
	}

	void getFriendList() {
		LobbyManager.instance.dialogController.showConnecting();
		RelationshipPostman.instance.getFriendList(didGetFriendList, handleGetFriendListError);
	}

	void didGetFriendList(RelationshipData data) {
		LobbyManager.instance.dialogController.hideConnectionDialog();
		// The order is read from the "sort friend" setting, with Rank given as the fallback.
		friends = FilterData.sortFriends(data.friends, FilterData.readSorting("sort friend", FilterData.FriendSorting.Rank));
		showFriends();
	}

	void showFriends() {
		wrapContent.rowCount = friends.Count;
		wrapContent.onUpdateItem = onUpdateWrapItem;
		wrapContent.Start();
	}

	void onUpdateWrapItem(GameObject o, int index, int rowIndex) {
		// Rows outside the list, for example while it is still empty, are left as they are.
		if (rowIndex < 0 || rowIndex >= friends.Count) return;

		RelationshipData.CompanionData friend = friends[rowIndex];
		CompanionButton button = o.GetComponent<CompanionButton>();
		button.applyData(friend, false);
		// The click handler is replaced on every refill, so a reused row always opens the friend
		// it currently shows.
		button.onClickButton = delegate(LobbyMidButton b) {
			LobbyManager.instance.playConfirmSound();
			openFriend = friend;
			showFriend(button.getAvatarData());
		};
	}

	void showFriend(ChessmanData avatarData) {
		LobbyManager lm = LobbyManager.instance;
		ButtonInfo deleteButton = new ButtonInfo();
		deleteButton.buttonText = DCLocalization.instance.Get("dialog_btn_delete_friend");
		deleteButton.buttonColor = Dialog.ButtonColor.Red;
		deleteButton.callback = deleteFriend;
		List<ButtonInfo> buttons = new List<ButtonInfo>() { deleteButton, lm.dialogController.okThenCloseButton("dialog_btn_close") };
		lm.dialogController.showLargeDialog(avatarData, openFriend.player.dialogTitleText(), buttons);
	}

	void deleteFriend() {
		LobbyManager.instance.dialogController.showConnecting();
		RelationshipPostman.instance.deleteFriend(openFriend.player.displayId, didDeleteFriend, handleDeleteFriendError);
	}

	void didDeleteFriend() {
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.hideConnectionDialogThen(delegate() {
			// The connecting dialog closes first, then the friend dialog under it, and only then
			// is the list fetched again.
			lm.dialogController.hideTopDialogThen(getFriendList);
		});
	}

	void handleGetFriendListError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		LobbyManager lm = LobbyManager.instance;
		// getFriendList is passed to the lobby's error handling as the retry, and
		// hideConnectionDialog as the other way out.
		lm.handleError(errorCode, code, errorMessage, getFriendList, lm.dialogController.hideConnectionDialog);
	}

	/// <summary>
	/// A player no longer a friend is told so, and the list is fetched again.
	/// </summary>
	void handleDeleteFriendError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		LobbyManager lm = LobbyManager.instance;
		// The OK button reuses didDeleteFriend, so this reply ends the same way as a successful
		// delete.
		if (ServerConnection.MatchErrorCode((int)RelationshipPostman.ErrorCode.DeleteNotFriend, code)) {
			ButtonInfo okButton = new ButtonInfo();
			okButton.buttonText = DCLocalization.instance.Get("dialog_btn_ok");
			okButton.callback = didDeleteFriend;
			lm.dialogController.showConnectionMessage(DCLocalization.instance.Get("dialog_msg_delete_not_friend"), new List<ButtonInfo>() { okButton });
		} else {
			lm.handleError(errorCode, code, errorMessage, deleteFriend, lm.dialogController.hideConnectionDialog);
		}
	}
}
