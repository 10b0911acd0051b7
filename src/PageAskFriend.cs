/*
 * Shows an invite dialog for a stranger passed in the page parameters and, if chosen, sends that
 * player a friend request once the local friend list is found not to be full. Each server step
 * shows a connecting dialog. Every OK or cancel button, and the cancel of each generic error,
 * calls onCancel, which closes the connection and top dialogs in turn and returns to the default
 * page. Without a stranger the page leaves at once. Tabs stay visible but disabled, and the page
 * refuses news interruptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PageAskFriend : LobbyPage {
    private PlayerInfoData stranger;

    public override string getPageName () {
        return "ask friend";
    }

    public override bool canChangeToNews() {
        return false;
    }

    public override bool isTabEnabled () {
        return false;
    }

    public override bool isTabHidden () {
        return false;
    }

    public override LobbyBottomFrame.TabNames tabName () {
        return LobbyBottomFrame.TabNames.None;
    }

    public override IEnumerator enter (LobbyManager lm, LobbyManager.ChangePageParam param) {
        // The stranger is read with as, so a missing key or a value of another type both lead to
        // the immediate leave in showDialog.
        stranger = param.getParam ("stranger") as PlayerInfoData;
        showDialog();
        yield return null;
    }

    public override IEnumerator leave (LobbyManager lm, LobbyManager.ChangePageParam param) {
        // Clears the stranger before the base leave runs so a later visit cannot reuse it.
        stranger = null;
        return base.leave (lm, param);
    }

    private void showDialog() {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization localization = DCLocalization.instance;

        if (stranger != null) {
            ChessmanData chessmanData = ResourceLoader.instance.getChessmanData (stranger.getSupportLeader ());

            ButtonInfo inviteOKButton = new ButtonInfo();
            inviteOKButton.buttonText = localization.Get ("dialog_btn_invite_friend");
            inviteOKButton.callback = onClickInvite;

            ButtonInfo cancelButton = new ButtonInfo ();
            cancelButton.buttonText = localization.Get ("dialog_donot_invite");
            cancelButton.callback = onCancel;

            List<ButtonInfo> buttons = new List<ButtonInfo> () { inviteOKButton, cancelButton };

            lm.dialogController.showLargeDialog (chessmanData, stranger.dialogTitleText (), buttons);
        }
        else {
            leavePage();
        }
    }

    private void onCancel() {
        LobbyManager lm = LobbyManager.instance;
        // The dialogs close one after another through callbacks, and the page change happens only
        // after the top dialog is gone.
        lm.dialogController.hideConnectionDialogThen (delegate {
            lm.dialogController.hideTopDialogThen(leavePage);
        });
    }

    private void leavePage() {
        LobbyManager lm = LobbyManager.instance;
        lm.changePage (lm.defaultPage);
    }

    private void onClickInvite() {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting ();
        RelationshipPostman.instance.getFriendList (didGetFriendList, handleGetFriendListError);
    }

    private void didGetFriendList(RelationshipData data) {
        LobbyManager lm = LobbyManager.instance;
        // The local list is checked first. With a limit of 20 and 20 friends, the full message is
        // shown and no request is sent.
        if (data.friends.Length >= data.friendLimit) {
            DCLocalization localization = DCLocalization.instance;
            ButtonInfo okButton = new ButtonInfo ();
            okButton.buttonText = localization.Get ("dialog_btn_ok");
            okButton.callback = onCancel;
            List<ButtonInfo> buttons = new List<ButtonInfo> () { okButton };
            lm.dialogController.showConnectionMessage (localization.Get ("dialog_msg_friend_full"), buttons);
        }
        else {
            sendFriendRequest ();
        }
    }

    private void handleGetFriendListError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
        LobbyManager lm = LobbyManager.instance;
        // The retry button calls onClickInvite again, repeating the whole friend-list fetch.
        lm.handleError (errorCode, code, errorMessage, onClickInvite, onCancel);
    }

    private void sendFriendRequest() {
        LobbyManager.instance.dialogController.showConnecting ();
        // Uses the stranger's displayId, so this must run while the page still holds the stranger
        // set in enter.
        RelationshipPostman.instance.sendFriendRequest (stranger.displayId, didSendFriendRequest, handleSendFriendRequestError);
    }

    private void didSendFriendRequest() {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization localization = DCLocalization.instance;

        lm.dialogController.hideConnectionDialog ();

        string message = localization.Get ("dialog_msg_invite_ok");
        ButtonInfo okButton = new ButtonInfo ();
        okButton.buttonText = localization.Get ("dialog_btn_ok");
        okButton.callback = onCancel;

        List<ButtonInfo> buttons = new List<ButtonInfo> () { okButton };
        lm.dialogController.showConnectionMessage (message, buttons);
    }

    private void handleSendFriendRequestError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
        LobbyManager lm = LobbyManager.instance;

        DCLocalization localization = DCLocalization.instance;

        string message = null;
        List<ButtonInfo> buttons = new List<ButtonInfo> ();
        ButtonInfo okButton = new ButtonInfo ();
        okButton.buttonText = localization.Get ("dialog_btn_ok");
        okButton.callback = onCancel;
        buttons.Add (okButton);

        // Known server codes get their own message with a plain OK. Any other code goes to the
        // generic handler with a retry that resends the request, and message stays null so no
        // second dialog opens.
        if (ServerConnection.MatchErrorCode (60305, code)) {
            message = localization.Get ("dialog_msg_invite_already_friend");
        }
        else if (ServerConnection.MatchErrorCode (60304, code)) {
            message = localization.Get ("dialog_msg_invite_target_friend_full");
        }
        else if (ServerConnection.MatchErrorCode (60303, code)) {
            message = localization.Get ("dialog_msg_invite_cannot_invite_self");
        }
        else if (ServerConnection.MatchErrorCode (60302, code)) {
            message = localization.Get ("dialog_msg_invite_target_not_found");
        }
        else {
            lm.handleError (errorCode, code, errorMessage, sendFriendRequest, onCancel);
        }

        if (!string.IsNullOrEmpty (message)) {
             lm.dialogController.showConnectionMessage (message, buttons);   
        }
    }
}
