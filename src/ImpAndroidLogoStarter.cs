using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Quaritix;

/// <summary>
/// [Android] 購買流程: a purchase paid in an earlier run but not yet consumed holds the logo while
/// the server validates it (StorePostman) and the store consumes it (DCIAPAndroid); the store's
/// inventory is asked for it once billing is supported.
/// </summary>
public class ImpAndroidLogoStarter : ILogoStarter {

	private LogoManager _lm;
	private bool waiting; // 等購買流程結束
	
	public ImpAndroidLogoStarter() {
	}
	
	public void onLogoEnable(LogoManager lm) {
		_lm = lm;
		waiting = false;
		NotificationCenter.DefaultCenter().onNotification("PurchaseQuerySucceeded", null, this.onPurchaseQueryFinished);
		NotificationCenter.DefaultCenter().onNotification("PurchaseQueryFailed", null, this.onPurchaseQueryFinished);
		NotificationCenter.DefaultCenter().onNotification("PurchaseFindNotConsumeItem", null, this.onPurchaseFindNotConsumeItem);
		NotificationCenter.DefaultCenter().onNotification("PurchaseValid", null, this.onPurchaseValid);
		NotificationCenter.DefaultCenter().onNotification("PurchaseInvalid", null, this.onPurchaseInvalid);
		NotificationCenter.DefaultCenter().onNotification("PurchaseNeedValidateAgain", null, this.onPurchaseNeedValidateAgain);
	}
	
	public void onLogoDisable(LogoManager lm) {
		_lm = null;
		NotificationCenter.DefaultCenter().offNotification("PurchaseQuerySucceeded", null, this.onPurchaseQueryFinished);
		NotificationCenter.DefaultCenter().offNotification("PurchaseQueryFailed", null, this.onPurchaseQueryFinished);
		NotificationCenter.DefaultCenter().offNotification("PurchaseFindNotConsumeItem", null, this.onPurchaseFindNotConsumeItem);
		NotificationCenter.DefaultCenter().offNotification("PurchaseValid", null, this.onPurchaseValid);
		NotificationCenter.DefaultCenter().offNotification("PurchaseInvalid", null, this.onPurchaseInvalid);
		NotificationCenter.DefaultCenter().offNotification("PurchaseNeedValidateAgain", null, this.onPurchaseNeedValidateAgain);
	}
	
	/// <summary>
	/// Without billing no purchase can be pending, and the logo goes on after one frame.
	/// </summary>
	public IEnumerator waitForStarter(LogoManager lm) {
		// 處理購買請求
		if(DCIAPAndroid.isBillingSupport()) {
			waiting = true;
			DCIAPAndroid.queryInventory();
		}
		
		while(waiting) {
			yield return null;
		}
		
		yield return null;
	}
	
	#region purchase
	
	/// <summary>
	/// The inventory holds no purchase left to consume, or could not be read.
	/// </summary>
	private bool onPurchaseQueryFinished(string notification, object sender, Dictionary<string, object> info) {
		waiting = false;
		return false;
	}
	
	private bool onPurchaseFindNotConsumeItem(string notification, object sender, Dictionary<string, object> info) {
		// 等待交易確認
		waiting = true;
		_lm.dialogController.showConnecting();
		StorePostman.instance.requestValidateGooglePlay(info["purchase"] as Prime31.GooglePurchase);
		return false;
	}
	
	/// <summary>
	/// The server added the gems (or had already): the store may now consume the purchase.
	/// </summary>
	private bool onPurchaseValid(string notification, object sender, Dictionary<string, object> info) {
		DCIAPAndroid.consumeItem();
		showPurchaseMessage("dialog_msg_purchase_ok");
		return false;
	}
	
	private bool onPurchaseInvalid(string notification, object sender, Dictionary<string, object> info) {
		showPurchaseMessage("dialog_msg_purchase_invalid");
		return false;
	}
	
	private void showPurchaseMessage(string messageKey) {
		List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
		buttonInfoList.Add(_lm.dialogController.connectionOKThenCloseButton());
		_lm.dialogController.showConnectionMessage(DCLocalization.instance.Get(messageKey), buttonInfoList);
		
		waiting = false;
	}
	
	/// <summary>
	/// The server could not be asked: the purchase is kept and the logo waits for a retry.
	/// </summary>
	private bool onPurchaseNeedValidateAgain(string notification, object sender, Dictionary<string, object> info) {
		_lm.dialogController.showErrorMessage((ServerConnection.ErrorCode)info["errorCode"], info["code"] as string, null, retryValidateGooglePlay, null);
		return false;
	}
	
	private void retryValidateGooglePlay() {
		_lm.dialogController.showConnecting();
		
		StorePostman.instance.retryValidateGooglePlay();
	}
	
	#endregion
}
