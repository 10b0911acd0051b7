/*
 * Lobby page for the friends tab that fetches message data and then relationship data when it is
 * entered. Its enter coroutine waits by checking connectionState each frame, and server callbacks
 * set that state. On success it shows a three-row menu of buttons and slides the page into view. A
 * failed fetch goes to LobbyManager.handleError, which is given a retry of the same step and
 * changeToSafePage; changeToSafePage marks the page Canceled so that enter and leave skip their
 * animations. The invite button opens a dialog, and its submit sends a friend request and maps
 * known server error codes to localized messages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Quaritix;

public class PageMidSocial : LobbyPage
{
    /// <summary>
    /// Connecting while the fetch chain runs, OK once relationship data has arrived, and Canceled
    /// once the error path has sent the lobby to another page.
    /// </summary>
    enum ConnectionState
    {
        Connecting,
        OK,
        Canceled,
    }

    public DCWrapContent wrapContent;
    private ConnectionState connectionState = ConnectionState.Connecting;
    /// <summary>
    /// Set by didGetRelationshipData and read by the friend-list button and onInvite; leave clears
    /// it, so it holds data only while the page is shown.
    /// </summary>
    private RelationshipData relationship;

    public override string getPageName()
    {
        return "mid social";
    }

    public override LobbyBottomFrame.TabNames tabName()
    {
        return LobbyBottomFrame.TabNames.Friends;
    }

    public override bool isTabEnabled()
    {
        return true;
    }

    public override bool isTabHidden()
    {
        return false;
    }

    public override bool canChangeToNews()
    {
        return true;
    }

    public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param)
    {
        // Reset on every entry because the field keeps its value from the last visit; a leftover
        // OK would end the wait loop before the new data arrived.
        connectionState = ConnectionState.Connecting;
        getMessageData();
        while (connectionState == ConnectionState.Connecting)
        {
            yield return null;
        }
        // Rows are built only after OK because setFriendListButton reads relationship, which is
        // still null until the fetch chain finishes.
        if (connectionState == ConnectionState.OK)
        {
            initWrapContent();
            lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_social"), LobbyTitleBar.Size.Normal, null);
            // Slides the page to the origin and waits for the tween to finish before enter
            // completes.
            yield return lm.StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());
        }
        else if (connectionState == ConnectionState.Canceled)
        {
            // Change page already called elsewhere
            yield break;
        }
    }

    public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param)
    {
        relationship = null;
        // The title bar is hidden and the page slid out only if it was shown; if the state is
        // still Connecting, neither branch runs and the page just yields once.
        if (connectionState == ConnectionState.OK)
        {
            lm.hideTitleBar();
            yield return lm.StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640, 0)).waitTweener());
        }
        else if (connectionState == ConnectionState.Canceled)
        {
            // Change page already called elsewhere
            yield break;
        }

        yield return null;
    }

    private void initWrapContent()
    {
        // Three rows, mapped by onUpdateWrapItem in order: messages, friend list, invite.
        wrapContent.rowCount = 3;
        wrapContent.onUpdateItem = onUpdateWrapItem;
        // Start is called again so the wrap rebuilds with the current row count and callback; the
        // same method is handed to the extend-friend-space flow to redraw the rows.
        wrapContent.Start();
    }

    private void onUpdateWrapItem(GameObject o, int index, int rowIndex)
    {
        // rowIndex alone picks which button setup is applied to the recycled row object.
        switch (rowIndex)
        {
            case 0:
                setMessageButton(o.GetComponent<LobbyMenuButton>());
                break;
            case 1:
                setFriendListButton(o.GetComponent<LobbyMenuButton>());
                break;
            case 2:
                setInviteFriendButton(o.GetComponent<LobbyMenuButton>());
                break;
            case 3:
                setExtendFriendSpaceButton(o.GetComponent<LobbyMenuButton>());
                break;
            default:
                break;
        }
    }

    private void setMessageButton(LobbyMenuButton button)
    {
        // Reads the unread count held by MessagePostman, which getMessageData loaded during enter.
        int numOfUnreadMessage = MessagePostman.instance.getUnraedMessageCount();

        // Set comment
        button.setButtonIcon(LobbyMenuButton.IconStyle.Friend);
        button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_messages");
        // For example, 3 unread messages puts "3" in place of "{num}" in the localized text; with
        // 0 the comment is cleared instead.
        if (numOfUnreadMessage > 0)
        {
            button.setComment(DCLocalization.instance.Get("unread_message").Replace("{num}", numOfUnreadMessage.ToString()));
        }
        else
        {
            button.noComment();
        }

        // Set callback
        button.onClickButton = onClickMessageButton;
    }

    private void setFriendListButton(LobbyMenuButton button)
    {
        button.setButtonIcon(LobbyMenuButton.IconStyle.Friend);
        button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_friend");
        // Shows the current friend count against the limit, for example 12 friends with a limit of
        // 30 gives "12/30".
        button.setComment(string.Format("{0}/{1}",
                                        relationship.friends.Length, relationship.friendLimit));
        button.onClickButton = onClickFriendListButton;
    }

    private void setInviteFriendButton(LobbyMenuButton button)
    {
        button.setButtonIcon(LobbyMenuButton.IconStyle.Friend);
        button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_invite_friend");
        button.noComment();
        button.onClickButton = onClickInviteFriendButton;
    }

    private void setExtendFriendSpaceButton(LobbyMenuButton button)
    {
        button.setButtonIcon(LobbyMenuButton.IconStyle.Friend);
        button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_extend_friend_space");
        button.noComment();
        button.onClickButton = onClickExtendFriendSpaceButton;
    }

    private void onClickMessageButton(LobbyMidButton button)
    {
        LobbyManager lm = LobbyManager.instance;
        lm.changePage(lm.getPage("messages"));
    }

    private void onClickFriendListButton(LobbyMidButton button)
    {
        LobbyManager lm = LobbyManager.instance;
        lm.changePage(lm.getPage("friends"));
    }

    private void onClickInviteFriendButton(LobbyMidButton button)
    {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;

        // The invite dialog gets two buttons: invite, which runs onInvite and reads the typed ID,
        // and cancel, which closes the dialog.
        List<ButtonInfo> buttons = new List<ButtonInfo>();
        ButtonInfo invite = new ButtonInfo();
        invite.buttonText = l10n.Get("dialog_btn_invite_friend");
        invite.callback = onInvite;
        buttons.Add(invite);
        buttons.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));
        lm.dialogController.showInviteFriendDialog(PlayerData.getDisplayId(PlayerPostman.instance.getDisplayId()), buttons, 0);
    }

    private void onClickExtendFriendSpaceButton(LobbyMidButton button)
    {
        // Hands initWrapContent to the "mid gem" page's extend flow as its callback, so the rows
        // can be rebuilt there.
        LobbyManager lm = LobbyManager.instance;
        (lm.getPage("mid gem") as PageMidGem).performExtendFriendButton(initWrapContent);
    }

    private void onInvite()
    {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;

        // The typed ID is read from the topmost dialog, which is expected to be the DialogMedium
        // opened by showInviteFriendDialog; any other top dialog makes the cast give null and the
        // click is only logged.
        DialogMedium dlg = lm.dialogController.getMostTopDialog() as DialogMedium;
        if (dlg == null)
        {
            Debug.LogError("Click invite but there's no any dialog on the screen");
            return;
        }
        string displayIDStr = dlg.friendIDInput.value;
        // The typed text is converted to a number; a result of zero or less takes the final else
        // branch as an incorrect ID.
        int numOfDisplayID = PlayerData.toNumberDisplayId(displayIDStr);

        List<ButtonInfo> buttons = new List<ButtonInfo>();
        // The friend-limit check runs first, so a full list is reported without sending any
        // request, whatever ID was typed.
        if (relationship.friends.Length >= relationship.friendLimit)
        {
            buttons.Add(lm.dialogController.connectionOKThenCloseButton("dialog_btn_close"));
            lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_friend_full"), buttons);
        }
        else if (numOfDisplayID > 0)
        {
            // Shows the connecting indicator while the request runs; on success a message with a
            // single close button replaces it.
            lm.dialogController.showConnecting();
            RelationshipPostman.instance.sendFriendRequest(numOfDisplayID,
                () =>
                {
                    ButtonInfo close = new ButtonInfo();
                    close.buttonText = l10n.Get("dialog_btn_close");
                    close.callback = delegate()
                    {
                        // Hides the connection message first, then the invite dialog under it.
                        lm.dialogController.hideConnectionDialogThen(lm.dialogController.hideTopDialog);
                    };
                    buttons.Add(close);
                    lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_invite_ok"), buttons);
                },
                handleInviteFriendError);
        }
        else
        {
            buttons.Add(lm.dialogController.connectionOKThenCloseButton("dialog_btn_close"));
            lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_invite_incorrect_friend_id"), buttons);
        }
    }

    /// <summary>
    /// First step of the fetch chain; its success callback ignores the returned data and starts
    /// getRelationshipData.
    /// </summary>
    private void getMessageData()
    {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting();
        MessagePostman.instance.getMessageData(data => getRelationshipData(), handleGetMessageBoxError);
    }

    private void getRelationshipData()
    {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting();
        RelationshipPostman.instance.getFriendList(didGetRelationshipData, handleGetFriendsError);
    }

    /// <summary>
    /// Last step of the chain: storing the data and setting OK lets the waiting enter coroutine
    /// continue on the next frame.
    /// </summary>
    private void didGetRelationshipData(RelationshipData data)
    {
        relationship = data;
        connectionState = ConnectionState.OK;
        LobbyManager.instance.dialogController.hideConnectionDialog();
    }

    private void handleGetMessageBoxError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        LobbyManager lm = LobbyManager.instance;
        // The retry repeats only this step, and changeToSafePage is passed as the other way out.
        lm.handleError(errorCode, code, errorMessage, getMessageData, changeToSafePage);
    }

    private void handleGetFriendsError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        LobbyManager lm = LobbyManager.instance;
        lm.handleError(errorCode, code, errorMessage, getRelationshipData, changeToSafePage);
    }

    private void handleInviteFriendError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;

        // Stays null for unrecognised codes, which go to the generic handleError with no retry and
        // only hide the connection dialog.
        string modifiedError = null;
        List<ButtonInfo> buttons = new List<ButtonInfo>();
        buttons.Add(lm.dialogController.connectionOKThenCloseButton("dialog_btn_close"));

        // Each matched server code is turned into the localized message named in its branch, shown
        // with a single close button.
        if (ServerConnection.MatchErrorCode(60305, code))
        {
            modifiedError = l10n.Get("dialog_msg_invite_already_friend");
        }
        else if (ServerConnection.MatchErrorCode(60304, code))
        {
            modifiedError = l10n.Get("dialog_msg_invite_target_friend_full");
        }
        else if (ServerConnection.MatchErrorCode(60303, code))
        {
            modifiedError = l10n.Get("dialog_msg_invite_cannot_invite_self");
        }
        else if (ServerConnection.MatchErrorCode(60302, code))
        {
            modifiedError = l10n.Get("dialog_msg_invite_target_not_found");
        }
        else
        {
            lm.handleError(errorCode, code, errorMessage, null, lm.dialogController.hideConnectionDialog);
        }
        if (!string.IsNullOrEmpty(modifiedError))
        {
            lm.dialogController.showConnectionMessage(modifiedError, buttons);
        }
    }

    private void changeToSafePage()
    {
        // Canceled is set before the dialog hides and the page changes, so the waiting enter
        // coroutine leaves through its Canceled branch without building rows.
        connectionState = ConnectionState.Canceled;
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.hideConnectionDialogThen(
            () => lm.changePage(lm.getPage("mid chesspiece")));
    }
}
