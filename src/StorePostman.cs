/*
 * A lazily created singleton that sends Google Play purchase data to the server for receipt
 * validation. It reports the outcome as named notifications through Quaritix's NotificationCenter.
 * The last purchase stays in lastPurchaseGP until the server accepts it or rejects it for good, so
 * retryValidateGooglePlay can resend it after a transient failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quaritix;
using UnityEngine;

public class StorePostman {

	public enum ErrorCode {
		ValidateReceiptUsed = 120002,
		ValidateIncorrectJSON = 120004,
		ValidateAppleServerDown = 120005,
		ValidateAppleFailed = 120006,
		ValidateGooglePackageName = 120201,
		ValidateGoogleIncorrectPID = 120202,
		ValidateGoogleSignatureFail = 120203,
		ValidateGoogleReceiptUsed = 120204,
	}

	static StorePostman mInstance;
	/// <summary>
	/// Non-null only between a validation request and its final outcome.
	/// </summary>
	Prime31.GooglePurchase lastPurchaseGP;

	public StorePostman() {

	}

	public static StorePostman instance {
		get {
			if (mInstance == null) {
				mInstance = new StorePostman();
			}
			return mInstance;
		}
	}




	public void requestValidateReceiptIOS(string productId, string transactionId, string encodedReceipt) {
	}






	public void requestRetryValidateReceiptIOS() {
	}






	public void requestValidateGooglePlay(Prime31.GooglePurchase purchase) {
		// save info for retry
		this.lastPurchaseGP = purchase;

		Hashtable param = new Hashtable();
		param.Add("string packageName", purchase.packageName);
		param.Add("string productId", purchase.productId);
		// A null orderId is replaced by "empty_" plus the local time string, so the parameter is
		// never null. The time format follows the current culture.
		param.Add("string orderId", purchase.orderId == null ? "empty_"+System.DateTime.Now.ToString() : purchase.orderId);
		param.Add("string developerPayload", purchase.developerPayload);
		param.Add("string signature", purchase.signature);
		param.Add("string originalJson", purchase.originalJson);

		// send validate
		APIPostman.instance.send<Dictionary<string, int>>("store/googleplay/validate", param, (ConnectionData<Dictionary<string, int>> response) => {
			this.lastPurchaseGP = null;

			if (PlayerPostman.instance.playerData != null) {
				// The success result must contain a "gem" entry; that count overwrites the cached
				// gem total.
				PlayerPostman.instance.playerData.gem = response.result["gem"];
			}
			// On success the notification carries no userInfo, unlike the error paths.
			Quaritix.NotificationCenter.DefaultCenter().postNotification("PurchaseValid");

		}, this.handleValidateGPError);
	}

	public void retryValidateGooglePlay() {
		if (this.lastPurchaseGP == null) {
			Debug.LogError("Retry validate google play receipt, but last purchase data is null");
			return;
		}
		// Resends the same purchase object, which stores it in lastPurchaseGP again.
		this.requestValidateGooglePlay(this.lastPurchaseGP);
	}

	/// <summary>
	/// Passed as the onFail handler, so it receives the transport error code, the server's string
	/// code and the message.
	/// </summary>
	void handleValidateGPError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		NotificationCenter nc = NotificationCenter.DefaultCenter();
		Dictionary<string, object> userInfo = new Dictionary<string, object>();
		userInfo.Add("errorCode", errorCode);
		userInfo.Add("code", code);
		userInfo.Add("errorMessage", errorMessage);

		// Package-name, product-id and signature failures are final: PurchaseInvalid is posted and
		// the purchase is dropped. "Receipt used" posts PurchaseValid and also drops it. Any other
		// code posts PurchaseNeedValidateAgain and keeps the data, including a null code from a
		// connection error, which MatchErrorCode never matches.
		if (ServerConnection.MatchErrorCode((int)StorePostman.ErrorCode.ValidateGooglePackageName, code)) {

			nc.postNotification("PurchaseInvalid", null, userInfo);
			// no need to keep data if invalid
			this.lastPurchaseGP = null;

		} else if (ServerConnection.MatchErrorCode((int)StorePostman.ErrorCode.ValidateGoogleIncorrectPID, code)) {

			nc.postNotification("PurchaseInvalid", null, userInfo);
			// no need to keep data if invalid
			this.lastPurchaseGP = null;

		} else if (ServerConnection.MatchErrorCode((int)StorePostman.ErrorCode.ValidateGoogleSignatureFail, code)) {

			nc.postNotification("PurchaseInvalid", null, userInfo);
			// no need to keep data if invalid
			this.lastPurchaseGP = null;

		} else if (ServerConnection.MatchErrorCode((int)StorePostman.ErrorCode.ValidateGoogleReceiptUsed, code)) {

			nc.postNotification("PurchaseValid", null, userInfo);
			this.lastPurchaseGP = null;

		} else {

			// we keep this data in case we must recovery (ex. internet connection interupt).
			nc.postNotification("PurchaseNeedValidateAgain", null, userInfo);
		}
	}
}
