/*
 * Runs the iOS purchase flow on the logo screen and holds it there until the flow ends. While the
 * logo screen is enabled it listens on NotificationCenter for six purchase notifications, and each
 * handler answers through the LogoManager's dialogController. A shared waiting flag is set when a
 * purchase awaits confirmation and cleared on success, failure or cancel. waitForStarter polls
 * that flag once per frame. An error report stored by one handler decides which message the
 * success handler shows, so onLogoEnable must run first to set _lm before any notification
 * arrives.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using Quaritix;

// [IOS] 購買流程
public class ImpIOSLogoStarter : ILogoStarter {

	/// <summary>
	/// Null means no error report has arrived; onPurchaseCompleteWithError fills it and
	/// onPurchaseSuccessful tests it to pick the error or OK message.
	/// </summary>
	private Dictionary<string, object> purchaseErrorInfo;
	private LogoManager _lm;
	private bool waiting; // 等購買流程結束
	
	public ImpIOSLogoStarter() {
	}
	
	public void onLogoEnable(LogoManager lm) {
		_lm = lm;
		waiting = false;
		purchaseErrorInfo = null;
		// Each subscription is undone in onLogoDisable with the same name and method, so handlers
		// stop firing after the screen is disabled.
		NotificationCenter.DefaultCenter().onNotification("PurchaseFailed", null, this.onPurchaseFailed);
		NotificationCenter.DefaultCenter().onNotification("PurchaseCancelled", null, this.onPurchaseCancelled);
		NotificationCenter.DefaultCenter().onNotification("PurchaseSuccessful", null, this.onPurchaseSuccessful);
		NotificationCenter.DefaultCenter().onNotification("PurchaseAwaitingConfirmation", null, this.onPurchaseAwaitingConfirmation);
		NotificationCenter.DefaultCenter().onNotification("PurchaseCompleteWithError", null, this.onPurchaseCompleteWithError);
		NotificationCenter.DefaultCenter().onNotification("PurchaseNeedTryAgain", null, this.onPurchaseNeedTryAgain);
	}
	
	public void onLogoDisable(LogoManager lm) {
		_lm = null;
		purchaseErrorInfo = null;
		NotificationCenter.DefaultCenter().offNotification("PurchaseFailed", null, this.onPurchaseFailed);
		NotificationCenter.DefaultCenter().offNotification("PurchaseCancelled", null, this.onPurchaseCancelled);
		NotificationCenter.DefaultCenter().offNotification("PurchaseSuccessful", null, this.onPurchaseSuccessful);
		NotificationCenter.DefaultCenter().offNotification("PurchaseAwaitingConfirmation", null, this.onPurchaseAwaitingConfirmation);
		NotificationCenter.DefaultCenter().offNotification("PurchaseCompleteWithError", null, this.onPurchaseCompleteWithError);
		NotificationCenter.DefaultCenter().offNotification("PurchaseNeedTryAgain", null, this.onPurchaseNeedTryAgain);
	}
	
	/// <summary>
	/// If waiting is false on entry the loop is skipped, so the caller resumes after one frame;
	/// otherwise it resumes one frame after a handler clears the flag.
	/// </summary>
	public IEnumerator waitForStarter(LogoManager lm) {
		// 處理購買請求
		while(waiting) {
			yield return null;
		}
		
		yield return null;
	}
	
	#region purchase
	
	private bool onPurchaseFailed(string notification, object sender, Dictionary<string, object> info) {
		List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
		buttonInfoList.Add(_lm.dialogController.connectionOKThenCloseButton());
		_lm.dialogController.showConnectionMessage(DCLocalization.instance.Get("dialog_msg_purchase_failed"), buttonInfoList);
		
		waiting = false;
		return false;
	}
	
	private bool onPurchaseCancelled(string notification, object sender, Dictionary<string, object> info) {
		List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
		buttonInfoList.Add(_lm.dialogController.connectionOKThenCloseButton());
		_lm.dialogController.showConnectionMessage(DCLocalization.instance.Get("dialog_msg_purchase_canceled"), buttonInfoList);
		
		waiting = false;
		return false;
	}
	
	private bool onPurchaseAwaitingConfirmation(string notification, object sender, Dictionary<string, object> info) {
		// 等待交易確認
		waiting = true;
		_lm.dialogController.showConnecting();
		return false;
	}
	
	private bool onPurchaseSuccessful(string notification, object sender, Dictionary<string, object> info) {
		DCLocalization l10n = DCLocalization.instance;
		
		List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
		if(purchaseErrorInfo != null) {
			string message;
			string format = l10n.Get("error_code_format");
			string code = info["code"] as string;
			// A code matching 120006 puts "code:status" into {code}. A code matching 120002 puts
			// the code alone. Any other code shows the unknown-failure text, which has no code in
			// it.
			if(ServerConnection.MatchErrorCode(120006, code)) {
				string status = info["status"] as string;
				format = format.Replace("{code}", code + ":" + status);
				message = l10n.Get("dialog_msg_ios_validate_receipt_failed").Replace("{error_code_format}", format);
			} else if(ServerConnection.MatchErrorCode(120002, code)) {
				format = format.Replace("{code}", code);
				message = l10n.Get("dialog_msg_ios_validate_receipt_used").Replace("{error_code_format}", format);
			} else {
				message = l10n.Get("dialog_msg_ios_validate_receipt_failed_unknown");
			}
			
			buttonInfoList.Add(_lm.dialogController.connectionOKThenCloseButton());
			_lm.dialogController.showConnectionMessage(message, buttonInfoList);
		} else {
			// ignore response
			buttonInfoList.Add(_lm.dialogController.connectionOKThenCloseButton());
			_lm.dialogController.showConnectionMessage(l10n.Get("dialog_msg_ios_validate_receipt_ok"), buttonInfoList);
		}
		
		// Clearing the flag lets waitForStarter finish, whichever message was shown.
		waiting = false;
		return false;
	}
	
	private bool onPurchaseCompleteWithError(string notification, object sender, Dictionary<string, object> info) {
		// The stored info is cleared only by onLogoEnable and onLogoDisable, so it still applies
		// to any later success notification while the screen stays enabled.
		purchaseErrorInfo = info;
		return false;
	}
	
	private bool onPurchaseNeedTryAgain(string notification, object sender, Dictionary<string, object> info) {
		// The error code is unboxed to int and then cast to the enum. Retry calls
		// retryValidateReceipt, and the waiting flag is left unchanged.
		_lm.dialogController.showErrorMessage((ServerConnection.ErrorCode)(int)info["errorCode"], info["code"] as string, null, retryValidateReceipt, null);
		return false;
	}
	
	private void retryValidateReceipt() {
		_lm.dialogController.showConnecting();
		
		// The request result is not handled in this method.
		StorePostman.instance.requestRetryValidateReceiptIOS();
	}
	
	#endregion
}
