/*
 * Wraps Google Play billing through Prime31 as a component that lives across scenes. OnEnable
 * subscribes to the GoogleIABManager events and starts billing. The handlers store billing
 * support, the sorted product list and the last unconsumed purchase in static fields, and report
 * each outcome as a NotificationCenter notification. Callers query inventory, pass a purchase to
 * setLastPurchase, then call consumeItem; on success the stored purchase is cleared.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Quaritix;

public class DCIAPAndroid : DCBase
{
    // ref - http://developer.android.com/guide/practices/security.html
    // ref - https://github.com/prime31/UnityPlugins/wiki/Android-In-App-V3-Billing
    static string[] productIds = null;
    /// <summary>
    /// These statics are shared by every instance and the static API. Within this class they are
    /// written only by the event handlers and setLastPurchase.
    /// </summary>
    static List<Prime31.GoogleSkuInfo> _productList = null;
    static Prime31.GooglePurchase _lastPurchase = null;
    /// <summary>
    /// Stays false until billingSupportedEvent fires, so isBillingSupport returns false both before
    /// the check ends and when billing is unsupported.
    /// </summary>
    static bool _billingSupport = false;
    
    public static bool isBillingSupport()
    {
        return _billingSupport;
    }
    
    /// <summary>
    /// Builds the product id array on first use and returns that same array on every later call.
    /// </summary>
    static private string[] getProductIds()
    {
        if (productIds == null)
        {
            productIds = new string[]{ "com.quaritix.dungeonclash.150gems", 
                                       "com.quaritix.dungeonclash.300gems", 
                                       "com.quaritix.dungeonclash.450gems",
                                       "com.quaritix.dungeonclash.750gems",
                                       "com.quaritix.dungeonclash.1500gems"};
            
        }

        return productIds;
    }
    
    static public List<Prime31.GoogleSkuInfo> getProductList()
    {
        return _productList;
    }
    
    /// <summary>
    /// Passes all product ids to the plugin. The outcome comes back through
    /// queryInventorySucceededEvent or queryInventoryFailedEvent.
    /// </summary>
    static public void queryInventory()
    {
        string[] productIds = getProductIds();
        Prime31.GoogleIAB.queryInventory( productIds );
    }
    
    static public void setLastPurchase( Prime31.GooglePurchase purchase )
    {
        _lastPurchase = purchase;
    }
    
    /// <summary>
    /// Consumes the stored purchase's product, or only logs an error when none is stored.
    /// _lastPurchase stays set until consumePurchaseSucceededEvent clears it, so a failed consume
    /// can be tried again.
    /// </summary>
    static public void consumeItem()
    {
        if( _lastPurchase != null )
        {
            Prime31.GoogleIAB.consumeProduct( _lastPurchase.productId );
        }
        else
        {
            Debug.LogError( "No purchase data to consume" );
        }
    }
    
    static public string getPayload()
    {
        return "YOUR_PURCHASE_PAYLOAD";
    }

    #region Awake, OnEnable and OnDisable

    /// <summary>
    /// Keeps the object through scene loads, so its billing event subscriptions are not lost on a
    /// scene change.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad (gameObject);
    }

    /// <summary>
    /// Subscribes to every event before GoogleIAB.init, so events raised as a result of init reach
    /// these handlers.
    /// </summary>
    void OnEnable()
    {
        // listen to all the billing events
        Prime31.GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        Prime31.GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        Prime31.GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        Prime31.GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        Prime31.GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        Prime31.GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        Prime31.GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        Prime31.GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

        // base64 encoded Android public key
        string str = null;
        // Joins the three parts, cuts off the first 20 characters and passes the rest to
        // GoogleIAB.init.
        string keyTail = "BASE64";
        string keyMiddle = "LICENSE_KEY_";
        string keyHead = "XXXXXXXXXXXXXXXXXXXXYOUR_GOOGLE_PLAY_";

        str = keyHead + keyMiddle + keyTail;
        str = str.Substring( 20, str.Length - 20 );

        Prime31.GoogleIAB.init( str );
    }

    /// <summary>
    /// Removes every handler added in OnEnable, so a disabled or destroyed object receives no
    /// billing events.
    /// </summary>
    void OnDisable()
    {
        Prime31.GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        Prime31.GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        Prime31.GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        Prime31.GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        Prime31.GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        Prime31.GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        Prime31.GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        Prime31.GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    #endregion

    #region Billing event handlers

    /// <summary>
    /// Both support outcomes post the same BillingCheckedFinish notification. Listeners call
    /// isBillingSupport to tell them apart.
    /// </summary>
    void billingSupportedEvent()
    {
        _billingSupport = true;
        NotificationCenter.DefaultCenter().postNotification( "BillingCheckedFinish", null, null );
    }


    void billingNotSupportedEvent( string error )
    {
        _billingSupport = false;
        NotificationCenter.DefaultCenter().postNotification( "BillingCheckedFinish", null, null );
    }


    /// <summary>
    /// Sorts the SKUs by product id length first, then with string.Compare for equal lengths. For
    /// example, an id ending in 1500gems follows one ending in 750gems because it is one character
    /// longer.
    /// </summary>
    void queryInventorySucceededEvent( List<Prime31.GooglePurchase> purchases, List<Prime31.GoogleSkuInfo> skus )
    {
        _productList = skus;
        
        // sort the productList for display
        _productList.Sort((Prime31.GoogleSkuInfo x, Prime31.GoogleSkuInfo y) => 
        {
            int ret = x.productId.Length.CompareTo(y.productId.Length);
            if (ret == 0)
            {
                return string.Compare(x.productId, y.productId);
            }
            else
            {
                return ret;
            }
        });
        
        // Reports only the first purchase in the Purchased state, posting
        // PurchaseFindNotConsumeItem with it under "purchase". It then returns, so
        // PurchaseQuerySucceeded is not posted and later unconsumed purchases are not reported by
        // this call.
        for (int i = 0; i < purchases.Count; ++i)
        {
            if (purchases[i].purchaseState == Prime31.GooglePurchase.GooglePurchaseState.Purchased)
            {
                // purchased, but not consumed
                _lastPurchase = purchases[i];

                Dictionary<string, object> userInfo = new Dictionary<string, object>();
                userInfo.Add( "purchase", purchases[i] );
                NotificationCenter.DefaultCenter().postNotification( "PurchaseFindNotConsumeItem", null, userInfo );
                return;
            }
        }
        
        NotificationCenter.DefaultCenter().postNotification( "PurchaseQuerySucceeded", null, null );
    }


    /// <summary>
    /// Logs the error and posts PurchaseQueryFailed with no user info.
    /// </summary>
    void queryInventoryFailedEvent( string error )
    {
        Debug.LogWarning( "Query inventory failed. " + error );
        NotificationCenter.DefaultCenter().postNotification( "PurchaseQueryFailed", null, null );
    }


    void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
    {
    }


    /// <summary>
    /// Posts PurchaseSucceeded with the purchase under "purchase" but does not store it;
    /// setLastPurchase must receive it before consumeItem can consume it.
    /// </summary>
    void purchaseSucceededEvent( Prime31.GooglePurchase purchase )
    {
        Debug.Log( "purchaseSucceededEvent: " + purchase );

        Dictionary<string, object> userInfo = new Dictionary<string, object>();
        userInfo.Add( "purchase", purchase );

        Debug.LogWarning( "DC post purchase succeeded event" );
        NotificationCenter.DefaultCenter().postNotification( "PurchaseSucceeded", null, userInfo );
    }


    /// <summary>
    /// Posts PurchaseFailed with the error text under "error" and the int response code under
    /// "response".
    /// </summary>
    void purchaseFailedEvent( string error, int response )
    {
        Debug.Log( "purchaseFailedEvent: " + error + ", response: " + response );

        Dictionary<string, object> userInfo = new Dictionary<string, object>();
        userInfo.Add( "error", error );
        userInfo.Add( "response", response );
        NotificationCenter.DefaultCenter().postNotification( "PurchaseFailed", null, userInfo );
    }


    /// <summary>
    /// Clears the stored purchase, so a later consumeItem logs an error instead of consuming the
    /// same item again.
    /// </summary>
    void consumePurchaseSucceededEvent( Prime31.GooglePurchase purchase )
    {
        Debug.Log( "consumePurchaseSucceededEvent: " + purchase );
        _lastPurchase = null;
        NotificationCenter.DefaultCenter().postNotification( "PurchaseConsumeSucceeded", null, null );
    }


    /// <summary>
    /// Leaves _lastPurchase set, so the same item can be consumed again. Posts
    /// PurchaseConsumeFailed with the error under "error".
    /// </summary>
    void consumePurchaseFailedEvent( string error )
    {
        Debug.Log( "consumePurchaseFailedEvent: " + error );
        Dictionary<string, object> userInfo = new Dictionary<string, object>();
        userInfo.Add( "error", error );
        NotificationCenter.DefaultCenter().postNotification( "PurchaseConsumeFailed", null, userInfo );
    }

    #endregion
}
