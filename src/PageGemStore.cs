/*
 * Runs the gem shop page from store notifications. Entering subscribes to every name in
 * storeNotifications, shows the list, slides in and, if billing is supported, queries the store
 * inventory. Each notification then moves the flow one step, from the product list through
 * purchase, server validation and consumption. Leaving drops the subscriptions and the product
 * list, so later notifications no longer reach this page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Quaritix;

/// <summary>
/// The gem store: lists Google Play's gem products and buys through DCIAPAndroid's billing. A
/// bought product is validated by the server, which adds the gems, and only then consumed; an
/// unconsumed purchase found by the query is validated the same way. A failed or invalid purchase
/// is told to the player and gives nothing.
/// </summary>
public class PageGemStore : LobbyPage {
	public DCWrapContent wrapContent;

	/// <summary>
	/// Every notification this page handles; enter and leave walk the same array, so a name added
	/// here is both subscribed and dropped.
	/// </summary>
	static readonly string[] storeNotifications = {
		"PurchaseQuerySucceeded", "PurchaseQueryFailed", "PurchaseFindNotConsumeItem", "PurchaseSucceeded",
		"PurchaseFailed", "PurchaseValid", "PurchaseInvalid", "PurchaseNeedValidateAgain",
	};

	List<Prime31.GoogleSkuInfo> products = new List<Prime31.GoogleSkuInfo>();

	public override string getPageName() {
		return "gem store";
	}

	public override bool canChangeToNews() {
		return false;
	}

	public override LobbyBottomFrame.TabNames tabName() {
		return LobbyBottomFrame.TabNames.Gem;
	}

	public override bool isTabEnabled() {
		return true;
	}

	public override bool isTabHidden() {
		return false;
	}

	public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param) {
		for (int i = 0; i < storeNotifications.Length; i++) {
			NotificationCenter.DefaultCenter().onNotification(storeNotifications[i], null, onStoreNotification);
		}
		// Draws the list with whatever products are held, none on first entry, until the query
		// reply replaces them.
		showProducts();
		lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_gem_store"), LobbyTitleBar.Size.Normal, delegate() {
			lm.changePage(lm.getPage("mid gem"));
		});
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());

		// The inventory query starts only after the slide-in tween has finished.
		if (DCIAPAndroid.isBillingSupport()) {
			lm.dialogController.showConnecting();
			DCIAPAndroid.queryInventory();
		} else {
			showStoreMessage("dialog_msg_billing_not_supported");
		}
	}

	public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
		for (int i = 0; i < storeNotifications.Length; i++) {
			NotificationCenter.DefaultCenter().offNotification(storeNotifications[i], null, onStoreNotification);
		}
		products.Clear();
		lm.hideTitleBar();
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640, 0)).waitTweener());
	}

	void showProducts() {
		wrapContent.rowCount = products.Count;
		wrapContent.onUpdateItem = onUpdateWrapItem;
		wrapContent.Start();
	}

	void onUpdateWrapItem(GameObject o, int index, int rowIndex) {
		if (rowIndex < 0 || rowIndex >= products.Count) return;

		LobbyMenuButton button = o.GetComponent<LobbyMenuButton>();
		button.isEnabled = true;
		button.setButtonIcon(LobbyMenuButton.IconStyle.BuyGem);
		button.mainLabel.text = DCLocalization.instance.Get(products[rowIndex].productId);
		button.noComment();
		button.onClickButton = delegate(LobbyMidButton b) {
			// The delegate reads products when tapped, so it buys whichever product sits at this
			// row at that moment.
			buy(products[rowIndex].productId);
		};
	}

	void buy(string productId) {
		LobbyManager.instance.dialogController.showConnecting();
		// The payload from DCIAPAndroid travels with the purchase request.
		Prime31.GoogleIAB.purchaseProduct(productId, DCIAPAndroid.getPayload());
	}

	bool onStoreNotification(string notification, object sender, Dictionary<string, object> info) {
		LobbyManager lm = LobbyManager.instance;
		switch (notification) {
		case "PurchaseQuerySucceeded":
			products = new List<Prime31.GoogleSkuInfo>(DCIAPAndroid.getProductList());
			showProducts();
			lm.dialogController.hideConnectionDialog();
			break;
		case "PurchaseQueryFailed":
			showStoreMessage("dialog_msg_store_query_failed");
			break;
		case "PurchaseFindNotConsumeItem":
		// An unconsumed purchase from before and a fresh purchase take the same path: it is stored
		// as the last purchase and sent to the server for validation.
		case "PurchaseSucceeded":
			Prime31.GooglePurchase purchase = info["purchase"] as Prime31.GooglePurchase;
			DCIAPAndroid.setLastPurchase(purchase);
			lm.dialogController.showConnecting();
			StorePostman.instance.requestValidateGooglePlay(purchase);
			break;
		case "PurchaseFailed":
			showStoreMessage("dialog_msg_purchase_failed");
			break;
		case "PurchaseValid":
			// Consumption happens only after the server has called the purchase valid, so a
			// purchase that fails validation is left unconsumed.
			DCIAPAndroid.consumeItem();
			// The gem count shown is read from PlayerPostman's player data.
			lm.topFrame.updateGem(PlayerPostman.instance.playerData.gem);
			showStoreMessage("dialog_msg_purchase_ok");
			break;
		case "PurchaseInvalid":
			showStoreMessage("dialog_msg_purchase_invalid");
			break;
		case "PurchaseNeedValidateAgain":
			// retryValidateGooglePlay is given as the retry, so the same purchase is validated
			// again rather than bought again.
			lm.handleError((ServerConnection.ErrorCode)info["errorCode"], info["code"] as string, info["errorMessage"] as string,
				StorePostman.instance.retryValidateGooglePlay, lm.dialogController.hideConnectionDialog);
			break;
		}
		// Returns true for every notification, known or not.
		return true;
	}

	void showStoreMessage(string messageKey) {
		LobbyManager lm = LobbyManager.instance;
		List<ButtonInfo> buttons = new List<ButtonInfo>() { lm.dialogController.connectionOKThenCloseButton() };
		lm.dialogController.showConnectionMessage(DCLocalization.instance.Get(messageKey), buttons);
	}
}
