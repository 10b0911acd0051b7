/*
 * Builds the gem menu page of the lobby: a seven-row list whose rows open the gem store, take a
 * free stamina recharge, buy 10 or 50 stamina, extend box or friend space, or reset the friend
 * cooldown. Most actions follow one chain: a click handler checks local limits and the gem balance
 * and shows a refusal, a go-to-store dialog or a confirm dialog. The confirm button hides its
 * dialog, then calls a request method that shows the connecting indicator and sends the request
 * with a success and an error callback. Success callbacks refresh the top frame and show a result
 * message; error callbacks turn a few server codes into specific messages and hand the rest to the
 * lobby manager's error handler. The fields oldStamina, staminaToAdd and the two callback fields
 * carry values from a click or request to the later callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PageMidGem : LobbyPage
{
    /// <summary>
    /// List that initWrap sets to seven rows; it calls onUpdateWrapItem to fill each row object it
    /// shows.
    /// </summary>
    public DCWrapContent	wrapContent;
    /// <summary>
    /// Stamina read just before a recharge or add-stamina request is sent, so the success callback
    /// can animate the bar from this value.
    /// </summary>
    private float	oldStamina;
    /// <summary>
    /// Amount picked by the last add-stamina click, 10 or 50; requestAddStamina sends it, and a
    /// resend through the error handler sends the same amount.
    /// </summary>
    private int		staminaToAdd;
    /// <summary>
    /// Callback given to performClickFriendCooldownButton; run after the player closes the reset
    /// success message. It is null when the row on this page was clicked.
    /// </summary>
    private EventDelegate.Callback onResetFriendCooldownOK;
    /// <summary>
    /// Callback given to performExtendFriendButton; run once on a successful friend-space extension
    /// and set to null on refusals, on cancel, on the two known server errors and when the error
    /// dialog is closed without resending.
    /// </summary>
    private EventDelegate.Callback onExtendFriendSpaceOK;
    /// <summary>
    /// Go-to-store button built once by getGotoStoreButton and shared by every not-enough-gem
    /// dialog.
    /// </summary>
    private ButtonInfo gotoStoreButton;

	public override string getPageName()
	{
		return "mid gem";
	}

	public override bool canChangeToNews()
	{
		return true;
	}

	public override LobbyBottomFrame.TabNames tabName()
	{
		return LobbyBottomFrame.TabNames.Gem;
	}

	public override bool isTabEnabled()
	{
		return true;
	}

	public override bool isTabHidden()
	{
		return false;
	}

	/// <summary>
	/// Fills the list and sets the title before the slide-in, then waits for the tween to reach the
	/// origin before the one-time tip can appear.
	/// </summary>
	public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param)
	{
        initWrap();
        DCLocalization l10n = DCLocalization.instance;
        lm.showTitleBar(l10n.Get("lobby_ttl_gem"), LobbyTitleBar.Size.Normal);
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());

        // The flag lives in PlayerPrefs and is set before the dialog is shown, so the tip appears
        // on the first visit and not again on this device.
        if (PlayerPrefs.GetInt("has free recharge tip", 0) == 0)
        {
            PlayerPrefs.SetInt("has free recharge tip", 1);
            var buttonInfoList = new List<ButtonInfo>();
            buttonInfoList.Add(lm.dialogController.okThenCloseButton());
            lm.dialogController.showSmallDialog(
                DCLocalization.instance.Get("dialog_free_recharge_tip"),
                buttonInfoList, true);
        }

	}

	/// <summary>
	/// The title bar is hidden at once, while the page slides to x = 640; the coroutine ends only
	/// after the tween finishes.
	/// </summary>
	public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		lm.hideTitleBar();
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject,
		                                                   new Vector3(640, 0)).waitTweener());
	}

	/// <summary>
	/// Runs on every enter. rowCount must match the seven cases in onUpdateWrapItem, and the
	/// callback is assigned before Start is called.
	/// </summary>
	private void initWrap()
	{
		wrapContent.rowCount = 7;
		wrapContent.onUpdateItem = onUpdateWrapItem;
		wrapContent.Start();
	}

	/// <summary>
	/// Only rowIndex picks the row kind; index is not read. Each row is set enabled before its
	/// setter runs, and the free recharge handler later reads isEnabled from the clicked row. A
	/// rowIndex outside 0 to 6 leaves the row as it was apart from being enabled.
	/// </summary>
	private void onUpdateWrapItem(GameObject o, int index, int rowIndex)
	{
		LobbyMenuButton b = o.GetComponent<LobbyMenuButton>();
		b.isEnabled = true;
		switch (rowIndex)
		{
		case 0:
			setGemStoreButton(b);
			break;
		case 1:
			setFreeRechargeButton(b);
			break;
		case 2:
			setAddStamina10(b);
			break;
		case 3:
			setAddStamina50(b);
			break;
		case 4:
			setAddBoxSpaceButton(b);
			break;
		case 5:
			setAddFriendSpaceButton(b);
			break;
		case 6:
			setResetFriendCooldownButton(b);
			break;
		}
	}
	
	private void setGemStoreButton(LobbyMenuButton button)
	{
		button.setButtonIcon(LobbyMenuButton.IconStyle.BuyGem);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_gem_store");
		button.noComment();
		button.onClickButton = onClickGemStoreButton;
	}
	
	/// <summary>
	/// The countdown target depends on whether the player has recharged since the previous reset
	/// date given by the server settings.
	/// </summary>
	private void setFreeRechargeButton(LobbyMenuButton button)
	{
		button.setButtonIcon(LobbyMenuButton.IconStyle.Gift);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_free_recharge");

		var serverSetting = Authentication.instance.getServerSetting();
		var lastRecharge = PlayerPostman.instance.playerData.lastFreeRechargeTime;
		var previousNew = serverSetting.getPreviousNewDate();
		// Example: with a previous date P and a last free recharge earlier than P, the countdown
		// targets P; if the last recharge is at or after P, it targets getNextNewDate instead.
		if (previousNew > lastRecharge)
		{
			button.setCountdown(previousNew);
		}
		else
		{
			button.setCountdown(serverSetting.getNextNewDate());
		}

		button.onClickButton = onClickRechargeStaminaButton;
	}
	
	/// <summary>
	/// The lambda fixes the amount at 10, so both stamina rows share onClickAddStaminaButton and
	/// differ only in this argument.
	/// </summary>
	private void setAddStamina10(LobbyMenuButton button)
	{
		button.setButtonIcon(LobbyMenuButton.IconStyle.Gem);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_add_stamina_10");
		button.noComment();
		button.onClickButton = (btn) => onClickAddStaminaButton(btn, 10);
	}
	
	private void setAddStamina50(LobbyMenuButton button)
	{
		button.setButtonIcon(LobbyMenuButton.IconStyle.Gem);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_add_stamina_50");
		button.noComment();
		button.onClickButton = (btn) => onClickAddStaminaButton(btn, 50);
	}

	private void setResetFriendCooldownButton(LobbyMenuButton button)
	{
		button.setButtonIcon(LobbyMenuButton.IconStyle.Gem);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_reset_friend_cooldown");
		button.noComment();
		button.onClickButton = onClickFriendCooldownButton;
	}


	private void setAddBoxSpaceButton(LobbyMenuButton button)
	{
		button.setButtonIcon(LobbyMenuButton.IconStyle.Gem);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_extend_box_space");
		button.noComment();
		button.onClickButton = onClickAddBoxSpaceButton;
	}

	private void setAddFriendSpaceButton(LobbyMenuButton button)
	{
		button.setButtonIcon(LobbyMenuButton.IconStyle.Gem);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_extend_friend_space");
		button.noComment();
		button.onClickButton = onClickAddFriendSpaceButton;
	}

	/// <summary>
	/// Changes page with no dialog; the go-to-store button in getGotoStoreButton opens the same
	/// "gem store" page.
	/// </summary>
	private void onClickGemStoreButton(LobbyMidButton button)
	{
		LobbyManager lm = LobbyManager.instance;
		lm.changePage(lm.getPage("gem store"));
	}

	private void onClickAddBoxSpaceButton(LobbyMidButton button)
	{
		performClickExtendBoxButton();
	}

	/// <summary>
	/// Public so code outside this page can start the box extension without a row click. The cap is
	/// checked before the gem balance, so a player at the cap sees the max message even with too
	/// few gems. Example: with maxBoxExtendTime 5 and extendTimes 5 the cap dialog shows; with
	/// extendTimes 4, gemCostBox 30 and 20 gems the store dialog shows.
	/// </summary>
	public void performClickExtendBoxButton()
	{
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;
        PlayerData playerData = PlayerPostman.instance.playerData;
        var buttonInfoList = new List<ButtonInfo>();
        var cost = Authentication.instance.getServerSetting().gemCostBox;
		if (playerData._box.extendTimes >= Authentication.instance.getServerSetting().maxBoxExtendTime)
        {
            buttonInfoList.Add(lm.dialogController.okThenCloseButton());
            lm.dialogController.showSmallDialog(
                l10n.Get("dialog_msg_max_extension"),
                buttonInfoList, true);
        }
        else if (playerData.gem < cost)
        {
            showGotoStoreDialog();
        }
        else
        {
            ButtonInfo btn = new ButtonInfo();
            btn.buttonColor = Dialog.ButtonColor.Red;
            btn.buttonText = l10n.Get("dialog_btn_extend");
            // requestExtendBox is passed to hideTopDialogThen, so the request starts only after
            // the confirm dialog is hidden.
            btn.callback = () =>
            {
                lm.dialogController.hideTopDialogThen(requestExtendBox);
            };
			buttonInfoList.Add(btn);
            buttonInfoList.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));
            // {gem} in the confirm text is filled with the cost read from server settings at click
            // time.
            lm.dialogController.showMediumDialog(null,
                l10n.Get("dialog_msg_confirm_extend_box_space").Replace("{gem}", cost.ToString()),
                buttonInfoList, true);
        }
	}
	
	/// <summary>
	/// Also passed to lm.handleError in handleExtendBoxError, so it takes no arguments and reads
	/// what it needs when called.
	/// </summary>
	private void requestExtendBox()
	{
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting();
        PlayerPostman.instance.requestExtendBox(didExtendBox, handleExtendBoxError);
	}
	
	/// <summary>
	/// The gem counter is redrawn from playerData read after the request returns; the OK button
	/// closes only the connection dialog.
	/// </summary>
	private void didExtendBox()
	{
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;
        PlayerData playerData = PlayerPostman.instance.playerData;
        lm.topFrame.updateGem(playerData.gem);
        var buttonInfoList = new List<ButtonInfo>();
        buttonInfoList.Add(lm.dialogController.connectionOKThenCloseButton());
        lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_did_extend_box_space"), buttonInfoList);
	}

    /// <summary>
    /// Two server codes get their own messages, and any other error goes to lm.handleError along
    /// with requestExtendBox and hideConnectionDialog as its callbacks.
    /// </summary>
    private void handleExtendBoxError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;
        if (ServerConnection.MatchErrorCode(10501, code))//ERROR_CODE_BOX_MAX_EXTENSION_TIME
        {
            var message = l10n.Get("dialog_msg_max_extension_server");
            // {error_code_format} is replaced before {code}, so a {code} placeholder inside the
            // localized format string is filled as well.
            message = message.Replace("{error_code_format}", l10n.Get("error_code_format"));
            message = message.Replace("{code}", code);
            var buttonInfoList = new List<ButtonInfo>();
            buttonInfoList.Add(lm.dialogController.connectionOKThenCloseButton());
            lm.dialogController.showConnectionMessage(message, buttonInfoList);

        }
        else if (ServerConnection.MatchErrorCode(10502, code))//ERROR_CODE_NOT_ENUOGH_GEM
        {
            var message = l10n.Get("dialog_msg_not_enough_gem_server");
            message = message.Replace("{error_code_format}", l10n.Get("error_code_format"));
            message = message.Replace("{code}", code);
            var buttonInfoList = new List<ButtonInfo>();
            buttonInfoList.Add(lm.dialogController.connectionOKThenCloseButton());
            lm.dialogController.showConnectionMessage(message, buttonInfoList);
        }
        else
        {
            lm.handleError(errorCode, code, errorMessage, requestExtendBox, lm.dialogController.hideConnectionDialog);
        }
    }

	/// <summary>
	/// Checks run in order: a disabled row shows the used-today message, a full stamina bar shows
	/// the no-need message, and only then the confirm dialog appears. No gem balance is checked on
	/// this path.
	/// </summary>
	private void onClickRechargeStaminaButton(LobbyMidButton button)
	{
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;
		PlayerData playerData = PlayerPostman.instance.playerData;
		var buttonInfoList = new List<ButtonInfo>();
		if (!button.isEnabled)
        {
			buttonInfoList.Add(lm.dialogController.okThenCloseButton());
			lm.dialogController.showSmallDialog(
                l10n.Get("dialog_msg_free_recharge_used_today"),
                buttonInfoList, true);
		}
		else if (lm.getCurrentStamina() >= playerData.maxStamina)
        {
			buttonInfoList.Add(lm.dialogController.okThenCloseButton());
			lm.dialogController.showSmallDialog(
                l10n.Get("dialog_msg_no_need_to_recharge_stamina"),
                buttonInfoList, true);
        }
        else
        {
            ButtonInfo btn = new ButtonInfo();
            btn.buttonColor = Dialog.ButtonColor.Red;
            btn.buttonText = l10n.Get("dialog_btn_recharge_stamina");
            btn.callback = delegate()
            {
                lm.dialogController.hideTopDialogThen(requestRechargeStamina);
            };
            buttonInfoList.Add(btn);
            buttonInfoList.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));
            lm.dialogController.showMediumDialog(null, l10n.Get("dialog_msg_confirm_recharge_stamina"), buttonInfoList, true);
        }
	}

    /// <summary>
    /// oldStamina is read here rather than in the click handler, so a resend through the error
    /// handler also records stamina at the moment of sending.
    /// </summary>
    private void requestRechargeStamina()
    {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting();
		oldStamina = lm.getCurrentStamina();
		PlayerPostman.instance.requestRechargeStamina(didRechargeStamina, handleRechargeStaminaError);
    }

    /// <summary>
    /// The bar animates from oldStamina to maxStamina, not to a value read from the reply; the gem
    /// counter is not updated on this path. wrapContent(true) is called on the list before the
    /// message is shown.
    /// </summary>
    private void didRechargeStamina()
    {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;
        PlayerData playerData = PlayerPostman.instance.playerData;
		lm.StartCoroutine(lm.topFrame.animateStaminaBar(oldStamina, playerData.maxStamina, playerData.maxStamina));
		wrapContent.wrapContent(true);
        ButtonInfo btn = new ButtonInfo();
        btn.buttonText = l10n.Get("dialog_btn_ok");
        // This OK button only hides the connection dialog, the same action
        // connectionOKThenCloseButton gives on other paths.
        btn.callback = lm.dialogController.hideConnectionDialog;
        List<ButtonInfo> btnInfoList = new List<ButtonInfo>();
        btnInfoList.Add(btn);
        lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_did_recharge_stamina"), btnInfoList);
    }

    /// <summary>
    /// Unlike the box and friend handlers, the two known codes here show their messages with no
    /// error code filled in.
    /// </summary>
    private void handleRechargeStaminaError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;
        if (ServerConnection.MatchErrorCode(10601, code)) // ERROR_CODE_NO_NEED_TO_RECHARGE_STAMINA
        {
            var message = l10n.Get("dialog_msg_no_need_to_recharge_stamina");
            var buttonInfoList = new List<ButtonInfo>();
            buttonInfoList.Add(lm.dialogController.connectionOKThenCloseButton());
            lm.dialogController.showConnectionMessage(message, buttonInfoList);
        }
        else if (ServerConnection.MatchErrorCode(10602, code)) // ERROR_CODE_FREE_RECHARGE_USED_TODAY
        {
            var message = l10n.Get("dialog_msg_free_recharge_used_today");
            var buttonInfoList = new List<ButtonInfo>();
            buttonInfoList.Add(lm.dialogController.connectionOKThenCloseButton());
            lm.dialogController.showConnectionMessage(message, buttonInfoList);
        }
        else
        {
            lm.handleError(errorCode, code, errorMessage, requestRechargeStamina, lm.dialogController.hideConnectionDialog);
        }
    }

    /// <summary>
    /// Any amount other than 10 falls to the default case and is priced as 50. staminaToAdd is
    /// stored before the checks, so requestAddStamina sends the amount of this click. Example: with
    /// 40 of 100 stamina, gemCostAddStamina10 at 5 and 3 gems, the 10 row opens the store dialog;
    /// with 100 of 100 the no-need message shows whatever the gems.
    /// </summary>
    private void onClickAddStaminaButton(LobbyMidButton button, int stamina)
    {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;
        PlayerData playerData = PlayerPostman.instance.playerData;
        var buttonInfoList = new List<ButtonInfo>();
        ServerSettingData serverSetting = Authentication.instance.getServerSetting();
        int gemCost;
        switch (stamina)
        {
            default:
            case 50:
                gemCost = serverSetting.gemCostAddStamina50;
                break;
            case 10:
                gemCost = serverSetting.gemCostAddStamina10;
                break;
        }
        staminaToAdd = stamina;
        if (lm.getCurrentStamina() >= playerData.maxStamina)
        {
			buttonInfoList.Add(lm.dialogController.okThenCloseButton());
			lm.dialogController.showSmallDialog(
                l10n.Get("dialog_msg_no_need_to_recharge_stamina"),
                buttonInfoList, true);
        }
        else if (gemCost > playerData.gem)
        {
            showGotoStoreDialog();
        }
        else
        {
            ButtonInfo btn = new ButtonInfo();
            btn.buttonColor = Dialog.ButtonColor.Red;
            btn.buttonText = l10n.Get("dialog_btn_recharge_stamina");
            btn.callback = delegate()
            {
                lm.dialogController.hideTopDialogThen(requestAddStamina);
            };
            buttonInfoList.Add(btn);
            buttonInfoList.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));
            // {gem} is filled with the cost and {stamina} with staminaToAdd before the dialog is
            // shown.
            string text = l10n.Get("dialog_msg_configm_add_stamina")
                .Replace("{gem}", gemCost.ToString())
                .Replace("{stamina}", staminaToAdd.ToString());
            lm.dialogController.showMediumDialog(null, text, buttonInfoList, true);
        }
    }

    /// <summary>
    /// oldStamina is captured here for the same reason as in requestRechargeStamina; staminaToAdd
    /// still holds the last clicked amount.
    /// </summary>
    private void requestAddStamina()
    {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting();
		oldStamina = lm.getCurrentStamina();
		PlayerPostman.instance.requestAddStamina(staminaToAdd, didAddStamina, handleAddStaminaError);
    }

    /// <summary>
    /// Unlike the free recharge, the bar animates to playerData.lastStamina rather than to the
    /// maximum, and the gem counter is redrawn.
    /// </summary>
    private void didAddStamina()
    {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;
        PlayerData playerData = PlayerPostman.instance.playerData;
        lm.topFrame.updateGem(playerData.gem);
		lm.StartCoroutine(lm.topFrame.animateStaminaBar(oldStamina, playerData.lastStamina, playerData.maxStamina));
        var buttonInfoList = new List<ButtonInfo>();
        buttonInfoList.Add(lm.dialogController.connectionOKThenCloseButton());
        lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_did_recharge_stamina"), buttonInfoList);
    }

    private void handleAddStaminaError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;
        if (ServerConnection.MatchErrorCode(10703, code))//ERROR_CODE_NO_NEED_TO_ADD_STAMINA
        {
            var message = l10n.Get("dialog_msg_no_need_to_recharge_stamina");
            var buttonInfoList = new List<ButtonInfo>();
            buttonInfoList.Add(lm.dialogController.connectionOKThenCloseButton());
            lm.dialogController.showConnectionMessage(message, buttonInfoList);
        }
        else if (ServerConnection.MatchErrorCode(10702, code))//ERROR_CODE_NOT_ENOUGH_GEM
        {
            // ClientErrorCode.replaceErrorCode fills the code into the message here, in place of
            // the two Replace calls the other handlers use.
            var message = ClientErrorCode.replaceErrorCode(l10n.Get("dialog_msg_not_enough_gem_server"), code);
            var buttonInfoList = new List<ButtonInfo>();
            buttonInfoList.Add(lm.dialogController.connectionOKThenCloseButton());
            lm.dialogController.showConnectionMessage(message, buttonInfoList);
        }
        else
        {
            lm.handleError(errorCode, code, errorMessage, requestAddStamina, lm.dialogController.hideConnectionDialog);
        }
    }
    
    /// <summary>
    /// Passes nulls, so the store dialog uses the default text and nothing runs after a successful
    /// reset.
    /// </summary>
    private void onClickFriendCooldownButton(LobbyMidButton button)
    {
        performClickFriendCooldownButton(null, null);
    }

    /// <summary>
    /// Public so other pages can start the reset with their own texts. onSuccess is stored before
    /// any check; notEnoughGemMessage replaces the default store-dialog text when it is neither
    /// null nor empty. No extension count is checked, only the gem balance against
    /// gemCostResetCooldown.
    /// </summary>
    public void performClickFriendCooldownButton(string notEnoughGemMessage, EventDelegate.Callback onSuccess)
    {
        onResetFriendCooldownOK = onSuccess;
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;
        var buttonInfoList = new List<ButtonInfo>();
        ServerSettingData serverSetting = Authentication.instance.getServerSetting();
        int gemCost = serverSetting.gemCostResetCooldown;
        if (PlayerPostman.instance.playerData.gem < gemCost)
        {
            showGotoStoreDialog(notEnoughGemMessage);
        }
        else
        {
            ButtonInfo btn = new ButtonInfo();
            btn.buttonColor = Dialog.ButtonColor.Red;
            btn.buttonText = l10n.Get("dialog_btn_reset_cooldown");
            btn.callback = delegate()
            {
                lm.dialogController.hideTopDialogThen(requestResetFriendCooldown);
            };
            buttonInfoList.Add(btn);
            buttonInfoList.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));
            lm.dialogController.showMediumDialog(null,
            l10n.Get("dialog_msg_confirm_reset_friend_cooldown").Replace("{gem}", gemCost.ToString()),
                buttonInfoList, true);
        }
    }

    /// <summary>
    /// Sent through RelationshipPostman, unlike the stamina and box requests, but the success path
    /// still reads gems from PlayerPostman.
    /// </summary>
    private void requestResetFriendCooldown()
    {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting();
        RelationshipPostman.instance.requestResetFriendCooldown(didResetFriendCooldown, handleResetFriendCooldownError);
    }

    /// <summary>
    /// onResetFriendCooldownOK is handed to hideConnectionDialogThen inside the OK callback, so the
    /// caller's callback runs only after the success message is closed.
    /// </summary>
    private void didResetFriendCooldown()
    {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;
        PlayerData playerData = PlayerPostman.instance.playerData;
        lm.topFrame.updateGem(playerData.gem);
        ButtonInfo btn = new ButtonInfo();
        btn.buttonText = l10n.Get("dialog_btn_ok");
        btn.callback = delegate() { lm.dialogController.hideConnectionDialogThen(onResetFriendCooldownOK); };
        var buttonInfoList = new List<ButtonInfo>();
        buttonInfoList.Add(btn);
        lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_did_reset_friend_cooldown"), buttonInfoList);
    }

    /// <summary>
    /// The two known codes show their own messages; other errors go to lm.handleError with
    /// requestResetFriendCooldown and hideConnectionDialog as callbacks.
    /// </summary>
    private void handleResetFriendCooldownError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;
        if (ServerConnection.MatchErrorCode(60701, code))//ERROR_CODE_NOT_ENOUGH_GEM
        {
            var message = l10n.Get("dialog_msg_not_enough_gem_server");
            message = message.Replace("{error_code_format}", l10n.Get("error_code_format"));
            message = message.Replace("{code}", code);
            var buttonInfoList = new List<ButtonInfo>();
            buttonInfoList.Add(lm.dialogController.connectionOKThenCloseButton());
            lm.dialogController.showConnectionMessage(message, buttonInfoList);
        }
        else if (ServerConnection.MatchErrorCode(60702, code))//ERROR_CODE_NO_NEED_TO_RESET_COOLDOWN
        {
            var message = l10n.Get("dialog_msg_no_need_to_reset_cooldown");
            var buttonInfoList = new List<ButtonInfo>();
            buttonInfoList.Add(lm.dialogController.connectionOKThenCloseButton());
            lm.dialogController.showConnectionMessage(message, buttonInfoList);
        }
        else
        {
            lm.handleError(errorCode, code, errorMessage, requestResetFriendCooldown,
                lm.dialogController.hideConnectionDialog);
        }
    }

	/// <summary>
	/// Stores onSuccess, then runs the same checks as a row click; passing null as the button works
	/// because onClickAddFriendSpaceButton never reads it.
	/// </summary>
	public void performExtendFriendButton(EventDelegate.Callback onSuccess)
	{
		onExtendFriendSpaceOK = onSuccess;
		onClickAddFriendSpaceButton(null);
	}

	/// <summary>
	/// The extension count comes from RelationshipData while the gem balance comes from
	/// PlayerPostman. Each refusal clears onExtendFriendSpaceOK so a callback from
	/// performExtendFriendButton does not linger.
	/// </summary>
	private void onClickAddFriendSpaceButton(LobbyMidButton button)
	{
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		RelationshipData playerData = RelationshipPostman.instance.getRelationshipData();
		var buttonInfoList = new List<ButtonInfo>();
		var cost = Authentication.instance.getServerSetting().gemCostExtendFriendSpace;
		if (playerData.extendTimes >= Authentication.instance.getServerSetting().maxFriendExtendTime)
		{
			onExtendFriendSpaceOK = null;
			buttonInfoList.Add(lm.dialogController.okThenCloseButton());
			lm.dialogController.showSmallDialog(
				l10n.Get("dialog_msg_max_extension"),
				buttonInfoList, true);
		}
		else if (PlayerPostman.instance.playerData.gem < cost)
		{
			onExtendFriendSpaceOK = null;
			showGotoStoreDialog();
		}
		else
		{
			ButtonInfo btn = new ButtonInfo();
			btn.buttonColor = Dialog.ButtonColor.Red;
			btn.buttonText = l10n.Get("dialog_btn_extend");
			btn.callback = () =>
			{
				lm.dialogController.hideTopDialogThen(requestExtendFriendSpace);
			};
			buttonInfoList.Add(btn);
			// A hand-built cancel button is used in place of okThenCloseButton so that cancelling
			// also clears onExtendFriendSpaceOK before the dialog is hidden.
			ButtonInfo btn2 = new ButtonInfo();
			btn2.buttonText = l10n.Get("dialog_btn_cancel");
			btn2.callback = () =>
			{
				onExtendFriendSpaceOK = null;
				lm.dialogController.hideTopDialog();
			};
			buttonInfoList.Add(btn2);
			lm.dialogController.showMediumDialog(null,
				l10n.Get("dialog_msg_confirm_extend_friend_space").Replace("{gem}", cost.ToString()),
				buttonInfoList, true);
		}
	}

	private void requestExtendFriendSpace()
	{
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.showConnecting();
		RelationshipPostman.instance.requestExtendFriendSpace(didExtendFriendSpace, handleExtendFriendSpaceError);
	}

	/// <summary>
	/// Unlike the cooldown flow, the stored callback runs right after the success message is shown,
	/// not when it is closed, and is set to null after the call so it runs once.
	/// </summary>
	private void didExtendFriendSpace()
	{
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		PlayerData playerData = PlayerPostman.instance.playerData;
		lm.topFrame.updateGem(playerData.gem);
		var buttonInfoList = new List<ButtonInfo>();
		buttonInfoList.Add(lm.dialogController.connectionOKThenCloseButton());
		lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_did_extend_friend_space"), buttonInfoList);
		if (onExtendFriendSpaceOK != null)
		{
			onExtendFriendSpaceOK();
			onExtendFriendSpaceOK = null;
		}
	}
	
	/// <summary>
	/// Every path that gives up clears onExtendFriendSpaceOK; only the requestExtendFriendSpace
	/// callback handed to lm.handleError leaves it set, so a later success can still run it.
	/// </summary>
	private void handleExtendFriendSpaceError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		if (ServerConnection.MatchErrorCode(60601, code))//ERROR_CODE_NOT_ENUOGH_GEM
		{
			onExtendFriendSpaceOK = null;
			var message = l10n.Get("dialog_msg_not_enough_gem_server");
			message = message.Replace("{error_code_format}", l10n.Get("error_code_format"));
			message = message.Replace("{code}", code);
			var buttonInfoList = new List<ButtonInfo>();
			buttonInfoList.Add(lm.dialogController.connectionOKThenCloseButton());
			lm.dialogController.showConnectionMessage(message, buttonInfoList);
		}
		else if (ServerConnection.MatchErrorCode(60602, code))//ERROR_CODE_MAX_EXTENSION_TIME
		{
			onExtendFriendSpaceOK = null;
			var message = l10n.Get("dialog_msg_max_extension_server");
			message = message.Replace("{error_code_format}", l10n.Get("error_code_format"));
			message = message.Replace("{code}", code);
			var buttonInfoList = new List<ButtonInfo>();
			buttonInfoList.Add(lm.dialogController.connectionOKThenCloseButton());
			lm.dialogController.showConnectionMessage(message, buttonInfoList);
		}
		else
		{
			lm.handleError(errorCode, code, errorMessage, requestExtendFriendSpace,
				() => {
					onExtendFriendSpaceOK = null;
					lm.dialogController.hideConnectionDialog();
				});
		}
	}

	/// <summary>
	/// A null or empty message falls back to the localized not-enough-gem text; the cancel button
	/// only closes the dialog.
	/// </summary>
	private void showGotoStoreDialog(string notEnoughGemMessage = null)
	{
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		var buttonInfoList = new List<ButtonInfo>();
		buttonInfoList.Add(getGotoStoreButton());
		buttonInfoList.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));
		lm.dialogController.showMediumDialog(null,
			string.IsNullOrEmpty(notEnoughGemMessage) ? l10n.Get("dialog_msg_not_enough_gem") : notEnoughGemMessage,
			buttonInfoList, true);
	}

	/// <summary>
	/// The button is built on first use and cached in gotoStoreButton. The lm captured in its
	/// callback is the LobbyManager.instance at build time, and its text is localized once, when
	/// built.
	/// </summary>
	private ButtonInfo getGotoStoreButton()
	{
		if (gotoStoreButton == null)
		{
			LobbyManager lm = LobbyManager.instance;
			DCLocalization l10n = DCLocalization.instance;
			gotoStoreButton = new ButtonInfo();
			gotoStoreButton.buttonText = l10n.Get("dialog_btn_goto_gem_store");
			gotoStoreButton.callback = delegate()
			{
				// The store page opens only after the not-enough-gem dialog is hidden.
				lm.dialogController.hideTopDialogThen(delegate()
				{
					lm.changePage(lm.getPage("gem store"));
				});
			};
		}
		return gotoStoreButton;
	}
}
