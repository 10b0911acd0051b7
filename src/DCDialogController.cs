/*
 * Runs the game's dialog stack and its connection dialog. Each show call makes a prefab copy under
 * this object, pushes it onto dialogs, turns the mask on, restacks the depths and may fade the
 * copy in. Hiding pops the top entry at once, restacks, fades the popped copy out and destroys it
 * when the fade ends. The connection dialog is one child that is reused and only switched on and
 * off, tracked by its showing and hiding flags. updateActive switches this object off once no
 * dialog is open or fading and the connection dialog is neither up nor fading.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the game's dialogs over a mask: small, medium and large dialogs stacked from the
/// dialog prefabs, and the connection dialog for talking to the server on top of them all. Its
/// own GameObject is the mask and is active while anything shows. Dialogs fade in and out over
/// duration; the "Then" forms call back once the fade out is over.
/// </summary>
public class DCDialogController : DCBase {

	/// <summary>
	/// showDialog makes copies of these prefabs; each root must hold the Dialog subclass asked for,
	/// and a UIPanel when shown animated.
	/// </summary>
	public GameObject smallDialogPrefab;
	public GameObject mediumDialogPrefab;
	public GameObject largeDialogPrefab;

	/// <summary>
	/// updateDepth sets this panel's depth as the mask's layer among the dialog panels.
	/// </summary>
	public UIPanel panel;
	public UISprite mask;
	/// <summary>
	/// One instance, switched on and off here and never made or destroyed; its own GameObject and
	/// its inner connectionDialog object are toggled together.
	/// </summary>
	public DialogConnection connectionDialog;
	/// <summary>
	/// Seconds taken by every fade in and fade out, dialogs and connection dialog alike.
	/// </summary>
	public float duration = 0.2f;

	/// <summary>
	/// The open dialogs, bottom first.
	/// </summary>
	public List<DialogProxy> dialogs = new List<DialogProxy>();

	/// <summary>
	/// The depth given to the bottom of the stack; updateDepth counts up from it.
	/// </summary>
	const int baseDepth = 10;

	/// <summary>
	/// True from a connection show until a hide starts; the hiding flag then covers the fade out.
	/// </summary>
	bool _connectionShowing;
	bool _connectionHiding;
	/// <summary>
	/// Dialogs already popped but still fading out; updateActive waits for this to reach 0.
	/// </summary>
	int _dialogsHiding;

	#region buttons

	public ButtonInfo okThenCloseButton() {
		return okThenCloseButton(null);
	}

	/// <summary>
	/// A button that closes the top dialog; a null key gives the OK text.
	/// </summary>
	public ButtonInfo okThenCloseButton(string textKey) {
		// The button closes whichever dialog is on top when it is clicked, not only the one that
		// holds it.
		return button(textKey, hideTopDialog);
	}

	public ButtonInfo connectionOKThenCloseButton() {
		return connectionOKThenCloseButton(null);
	}

	public ButtonInfo connectionOKThenCloseButton(string textKey) {
		return button(textKey, hideConnectionDialog);
	}

	ButtonInfo button(string textKey, EventDelegate.Callback callback) {
		ButtonInfo info = new ButtonInfo();
		// A null key falls back to "dialog_btn_ok"; Get returns the key itself when it has no
		// string.
		info.buttonText = DCLocalization.instance.Get(textKey ?? "dialog_btn_ok");
		info.callback = callback;
		return info;
	}

	#endregion

	#region dialogs

	public DialogSmall showSmallDialog(string message, List<ButtonInfo> buttons) {
		return showSmallDialog(message, buttons, true);
	}

	public DialogSmall showSmallDialog(string message, List<ButtonInfo> buttons, bool animated) {
		DialogSmall dialog = showDialog<DialogSmall>(smallDialogPrefab, animated);
		dialog.setMessage(message);
		dialog.setButtons(buttons);
		return dialog;
	}

	public DialogMedium showMediumDialog(string title, string message, List<ButtonInfo> buttons) {
		return showMediumDialog(title, message, buttons, true);
	}

	public DialogMedium showMediumDialog(string title, string message, List<ButtonInfo> buttons, bool animated) {
		// A null toggle label leaves the toggle hidden, as showMedium hides it.
		return showMediumDialog(title, message, null, false, buttons, animated);
	}

	/// <summary>
	/// With a toggle label, the dialog shows its toggle set to toggleValue.
	/// </summary>
	public DialogMedium showMediumDialog(string title, string message, string toggleLabel, bool toggleValue, List<ButtonInfo> buttons, bool animated) {
		// showMedium hides every optional part first, so the caller turns back on only the part it
		// needs.
		DialogMedium dialog = showMedium(title, message, buttons, animated);
		if (toggleLabel != null) {
			NGUITools.SetActiveSelf(dialog.descToggle.gameObject, true);
			dialog.descToggleLabel.text = toggleLabel;
			dialog.descToggle.value = toggleValue;
		}
		return dialog;
	}

	public DialogMedium showLoginKeyDialog(List<ButtonInfo> buttons, int options) {
		DCLocalization l10n = DCLocalization.instance;
		DialogMedium dialog = showMedium(l10n.Get("dialog_ttl_login_key"), l10n.Get("dialog_msg_login_key"), buttons, true);
		// Of the four inputs showMedium hid, only the login key input comes back.
		NGUITools.SetActiveSelf(dialog.loginKeyInput.gameObject, true);
		return dialog;
	}

	public DialogMedium showUserNameDialog(List<ButtonInfo> buttons, int options) {
		DCLocalization l10n = DCLocalization.instance;
		DialogMedium dialog = showMedium(l10n.Get("dialog_ttl_player_name"), l10n.Get("dialog_msg_player_name"), buttons, true);
		NGUITools.SetActiveSelf(dialog.userNameInput.gameObject, true);
		return dialog;
	}

	public DialogMedium showInviteFriendDialog(string displayId, List<ButtonInfo> buttons, int options) {
		DCLocalization l10n = DCLocalization.instance;
		string message = l10n.Get("dialog_msg_invite_friend").Replace("{id}", displayId);
		DialogMedium dialog = showMedium(l10n.Get("dialog_ttl_invite_friend"), message, buttons, true);
		NGUITools.SetActiveSelf(dialog.friendIDInput.gameObject, true);
		return dialog;
	}

	DialogMedium showMedium(string title, string message, List<ButtonInfo> buttons, bool animated) {
		DialogMedium dialog = showDialog<DialogMedium>(mediumDialogPrefab, animated);
		dialog.setTitle(title);
		dialog.setMessage(message);
		dialog.setButtons(buttons);
		NGUITools.SetActiveSelf(dialog.descToggle.gameObject, false);
		NGUITools.SetActiveSelf(dialog.loginKeyInput.gameObject, false);
		NGUITools.SetActiveSelf(dialog.userNameInput.gameObject, false);
		NGUITools.SetActiveSelf(dialog.friendIDInput.gameObject, false);
		return dialog;
	}

	public DialogLarge showLargeDialog(ChessmanData chessmanData, string title, List<ButtonInfo> buttons) {
		return showLargeDialog(chessmanData, title, null, buttons, true);
	}

	public DialogLarge showLargeDialog(ChessmanData chessmanData, string title, string message, List<ButtonInfo> buttons) {
		return showLargeDialog(chessmanData, title, message, buttons, true);
	}

	/// <summary>
	/// The portrait shows the chessman, or nothing for null.
	/// </summary>
	public DialogLarge showLargeDialog(ChessmanData chessmanData, string title, string message, List<ButtonInfo> buttons, bool animated) {
		DialogLarge dialog = showDialog<DialogLarge>(largeDialogPrefab, animated);
		dialog.setTitle(title);
		dialog.setMessage(message);
		dialog.setButtons(buttons);
		dialog.showMenu(null);
		// useData runs only with data, so a null chessman just hides the portrait.
		NGUITools.SetActiveSelf(dialog.portraitChessman.gameObject, chessmanData != null);
		if (chessmanData != null) {
			dialog.portraitChessman.useData(chessmanData, null);
		}
		return dialog;
	}

	public DialogLarge showEulaMenu() {
		DCLocalization l10n = DCLocalization.instance;
		// showLargeDialog sets a blank menu first; this call then replaces it with the EULA menu.
		DialogLarge dialog = showLargeDialog(null, l10n.Get("dialog_ttl_eula"), l10n.Get("msg_eula"), null, true);
		dialog.showMenu(dialog.eulaMenu);
		return dialog;
	}

	public DialogLarge showTransferMenu(List<ButtonInfo> buttons) {
		DCLocalization l10n = DCLocalization.instance;
		DialogLarge dialog = showLargeDialog(null, l10n.Get("dialog_ttl_transfer_account"), l10n.Get("msg_transfer_account"), buttons, true);
		dialog.showMenu(dialog.transferMenu);
		return dialog;
	}

	public DialogLarge showBattleMenu(string title) {
		DialogLarge dialog = showLargeDialog(null, title, null, null, true);
		dialog.showMenu(dialog.battleMenu);
		return dialog;
	}

	/// <summary>
	/// The cards in hand order; a null card leaves its place empty. The view button shows only
	/// withViewButton.
	/// </summary>
	public DialogLarge showBattleRedrawDialog(List<ChessmanData> cards, string title, string desc, List<ButtonInfo> buttons, bool withViewButton) {
		DialogLarge dialog = showLargeDialog(null, title, desc, buttons, true);
		showCards(dialog, cards, null);
		NGUITools.SetActiveSelf(dialog.viewBattlefieldButton.gameObject, withViewButton);
		return dialog;
	}

	public DialogLarge showLargeDialogWithChest(List<string> chessIds, List<ButtonInfo> buttons) {
		DCLocalization l10n = DCLocalization.instance;
		List<ChessmanData> cards = new List<ChessmanData>();
		// The ids are read in order, so card i matches chessIds[i]; showCards skips any null the
		// loader returns.
		for (int i = 0; i < chessIds.Count; ++i) {
			cards.Add(ResourceLoader.instance.getChessmanData(chessIds[i]));
		}
		// An empty id list gives the no-chest message; otherwise the message is null and its label
		// stays hidden.
		DialogLarge dialog = showLargeDialog(null, l10n.Get("dialog_ttl_chest"), cards.Count == 0 ? l10n.Get("dialog_msg_no_chest") : null, buttons, true);
		showCards(dialog, cards, null);
		NGUITools.SetActiveSelf(dialog.viewBattlefieldButton.gameObject, false);
		return dialog;
	}

	/// <summary>
	/// Each material shows its state as its label.
	/// </summary>
	public DialogLarge showLargeDialogSpecialSmelt(ChessmanData target, string title, List<ChessmanData> materials, List<string> states, string message, List<ButtonInfo> buttons) {
		DialogLarge dialog = showLargeDialog(target, title, message, buttons, true);
		showCards(dialog, materials, states);
		NGUITools.SetActiveSelf(dialog.viewBattlefieldButton.gameObject, false);
		return dialog;
	}

	/// <summary>
	/// One toggle a name, in radio group 1, each named by its index so the chosen index is read
	/// from UIToggle.GetActiveToggle(1).name; the toggle of selected starts on.
	/// </summary>
	public DialogLarge showLargeDialogWithRadioGroup(string title, string[] names, int selected, List<ButtonInfo> buttons) {
		DialogLarge dialog = showLargeDialog(null, title, null, buttons, true);
		dialog.showMenu(dialog.radioGroup);
		// Toggles beyond names are hidden and put in group 0 so they leave the radio group. With 5
		// toggles, 3 names and selected 1: toggles 0 to 2 show in group 1 with toggle 1 on, and
		// toggles 3 and 4 are hidden. Names past the toggle count are dropped, and a selected
		// index outside the names leaves no toggle on.
		for (int i = 0; i < dialog.radioToggles.Length; ++i) {
			UIToggle toggle = dialog.radioToggles[i];
			bool used = i < names.Length;
			NGUITools.SetActiveSelf(toggle.gameObject, used);
			toggle.group = used ? 1 : 0;
			toggle.name = i.ToString();
			if (used) {
				toggle.GetComponent<UILabel>().text = names[i];
				toggle.value = i == selected;
			}
		}
		return dialog;
	}

	/// <summary>
	/// Card i is named "card i" even when earlier nulls are skipped, and labels match by that same
	/// index; a card with no label past the end of labels keeps none.
	/// </summary>
	void showCards(DialogLarge dialog, List<ChessmanData> cards, List<string> labels) {
		dialog.showMenu(dialog.cardRow);
		for (int i = 0; i < cards.Count; ++i) {
			if (cards[i] == null) {
				continue;
			}
			DisplayChessman card = DisplayChessman.createDisplayChessman(cards[i], null, dialog.cardRow.transform);
			card.name = "card " + i;
			if (labels != null && i < labels.Count) {
				card.setLabel(labels[i], Color.white);
			}
		}
	}

	T showDialog<T>(GameObject prefab, bool animated) where T : Dialog {
		// Switched on first, as updateActive may have turned the controller off after the last
		// hide.
		NGUITools.SetActiveSelf(gameObject, true);
		GameObject go = Instantiate(prefab) as GameObject;
		// Zero position and unit scale center the dialog under the controller at the controller's
		// scale.
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		T dialog = go.GetComponent<T>();
		// Added before updateDepth, so the new dialog gets the top depth.
		dialogs.Add(new DialogProxy(dialog));
		hasMask = true;
		updateDepth();
		if (animated) {
			// Starts transparent and fades to 1 over duration; without animation the prefab's
			// alpha stays.
			go.GetComponent<UIPanel>().alpha = 0f;
			TweenAlpha.Begin(go, duration, 1f);
		}
		return dialog;
	}

	public Dialog getMostTopDialog() {
		// Null when no dialog is open; the connection dialog never counts.
		return dialogs.Count > 0 ? dialogs[dialogs.Count - 1].dialog : null;
	}

	public bool isShowingAnyDialog() {
		return dialogs.Count > 0 || _connectionShowing;
	}

	public bool hasMask {
		set {
			NGUITools.SetActiveSelf(mask.gameObject, value);
		}
	}

	public void hideTopDialog() {
		hideTopDialogThen(null);
	}

	/// <summary>
	/// With no dialog open, the callback runs at once.
	/// </summary>
	public void hideTopDialogThen(EventDelegate.Callback callback) {
		if (dialogs.Count == 0) {
			if (callback != null) {
				callback();
			}
			return;
		}
		// Removed before the fade, so a show during the fade stacks over the dialogs left, and
		// getMostTopDialog already returns the one below.
		DialogProxy top = dialogs[dialogs.Count - 1];
		dialogs.RemoveAt(dialogs.Count - 1);
		updateDepth();
		// Counted so updateActive does not switch the controller off while this dialog still
		// fades.
		_dialogsHiding++;
		TweenAlpha tween = TweenAlpha.Begin(top.dialog.gameObject, duration, 0f);
		// EventDelegate.Set replaces any earlier handler on the tween. The callback runs after the
		// destroy and after updateActive may have switched the controller off.
		EventDelegate.Set(tween.onFinished, () => {
			_dialogsHiding--;
			Destroy(top.dialog.gameObject);
			updateActive();
			if (callback != null) {
				callback();
			}
		});
	}

	#endregion

	#region connection dialog

	public void showConnecting() {
		showConnectionMessage(DCLocalization.instance.Get("msg_connecting"), null);
	}

	public void showCheckingFiles() {
		showConnectionMessage(DCLocalization.instance.Get("msg_checking_files"), null);
	}

	public void showDownloading(int currentFile, int totalFiles, float progress) {
		string message = DCLocalization.instance.Get("msg_downloading")
			.Replace("{current}", currentFile.ToString())
			.Replace("{total}", totalFiles.ToString())
			.Replace("{percent}", (progress * 100f).ToString("0"));
		showConnectionMessage(message, null);
	}

	public void showConnectionMessage(string message) {
		showConnectionMessage(message, null);
	}

	/// <summary>
	/// Showing cancels a fade out still under way, so a hide and a show in one frame leave the
	/// dialog up.
	/// </summary>
	public void showConnectionMessage(string message, List<ButtonInfo> buttons) {
		// Each call replaces the message and buttons of the same dialog, so repeated calls such as
		// showDownloading progress update it in place.
		NGUITools.SetActiveSelf(gameObject, true);
		_connectionShowing = true;
		_connectionHiding = false;
		NGUITools.SetActiveSelf(connectionDialog.gameObject, true);
		NGUITools.SetActiveSelf(connectionDialog.connectionDialog, true);
		connectionDialog.setMessage(message);
		connectionDialog.setButtons(buttons);
		updateDepth();
		TweenAlpha tween = TweenAlpha.Begin(connectionDialog.gameObject, duration, 1f);
		// Clearing the hide's finish handler means a callback given to a hide cut short this way
		// never runs.
		tween.onFinished.Clear();
	}

	/// <summary>
	/// The server's error as a message the player reads, with a retry and a cancel button for
	/// the callbacks given.
	/// </summary>
	public void showErrorMessage(ServerConnection.ErrorCode errorCode, string code, string errorMessage, EventDelegate.Callback onRetry, EventDelegate.Callback onCancel) {
		DCLocalization l10n = DCLocalization.instance;
		string key;
		// Any code not listed here, however new, gets the generic server error text.
		switch (errorCode) {
			case ServerConnection.ErrorCode.ConnectionError:
				key = "msg_connection_error";
				break;
			case ServerConnection.ErrorCode.Status503:
				key = "msg_server_maintenance";
				break;
			case ServerConnection.ErrorCode.TokenExpired:
				key = "msg_token_expired";
				break;
			case ServerConnection.ErrorCode.NeedUpdateClient:
				key = "msg_need_update_client";
				break;
			default:
				key = "msg_server_error";
				break;
		}
		List<ButtonInfo> buttons = new List<ButtonInfo>();
		if (onRetry != null) {
			// Each button first fades the connection dialog out and only then runs its callback.
			// With neither callback there are no buttons, and the dialog stays until code hides
			// it.
			ButtonInfo retry = button("dialog_btn_retry", () => hideConnectionDialogThen(onRetry));
			retry.buttonColor = Dialog.ButtonColor.Red;
			buttons.Add(retry);
		}
		if (onCancel != null) {
			buttons.Add(button("dialog_btn_cancel", () => hideConnectionDialogThen(onCancel)));
		}
		// replaceErrorCode puts the server's code into the localized text.
		showConnectionMessage(ClientErrorCode.replaceErrorCode(l10n.Get(key), code), buttons);
	}

	public void hideConnectionDialog() {
		hideConnectionDialogThen(null);
	}

	/// <summary>
	/// With no connection dialog up, the callback runs at once.
	/// </summary>
	public void hideConnectionDialogThen(EventDelegate.Callback callback) {
		if (!_connectionShowing) {
			if (callback != null) {
				callback();
			}
			return;
		}
		// Flipped at once, so isShowingAnyDialog is false during the fade and a second hide runs
		// its callback straight away.
		_connectionShowing = false;
		_connectionHiding = true;
		TweenAlpha tween = TweenAlpha.Begin(connectionDialog.gameObject, duration, 0f);
		EventDelegate.Set(tween.onFinished, () => {
			_connectionHiding = false;
			NGUITools.SetActiveSelf(connectionDialog.connectionDialog, false);
			NGUITools.SetActiveSelf(connectionDialog.gameObject, false);
			// With the connection flag off, updateDepth moves the mask back under the top dialog.
			updateDepth();
			updateActive();
			if (callback != null) {
				callback();
			}
		});
	}

	#endregion

	/// <summary>
	/// Dialogs stack up from baseDepth. The mask sits under the top dialog, or over every dialog
	/// while the connection dialog shows, which sits above the mask.
	/// </summary>
	void updateDepth() {
		// Each moveTo takes the depth where a dialog starts, and what it returns is where the next
		// layer starts. Three dialogs with no connection dialog: dialogs 0 and 1 stack from 10,
		// the mask panel takes the next depth, and dialog 2 starts one above the mask. With no
		// dialogs, the mask is at 10 and the connection panel at 11.
		int depth = baseDepth;
		int count = dialogs.Count;
		for (int i = 0; i < count - 1; ++i) {
			depth = dialogs[i].moveTo(depth);
		}
		if (_connectionShowing && count > 0) {
			depth = dialogs[count - 1].moveTo(depth);
		}
		panel.depth = depth;
		if (!_connectionShowing && count > 0) {
			// Taking 1 here and adding 1 below puts the connection panel at the depth the top
			// dialog's moveTo returned.
			depth = dialogs[count - 1].moveTo(depth + 1) - 1;
		}
		connectionDialog.GetComponent<UIPanel>().depth = depth + 1;
	}

	void updateActive() {
		// All four must hold, so a dialog or connection fade still running keeps the controller,
		// and with it the mask, on.
		if (dialogs.Count == 0 && _dialogsHiding == 0 && !_connectionShowing && !_connectionHiding) {
			NGUITools.SetActiveSelf(gameObject, false);
		}
	}
}
