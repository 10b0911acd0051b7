using UnityEngine;

/// <summary>
/// Store receipt fields; each one carries a different store value depending on which store the
/// purchase came from.
/// </summary>
public class DCTransaction {
  public string productIdentifier;        //appstore: productIdentifier ; googleStore : packageName
  public string transactionIdentifier;    //appstore: transactionIdentifier ; googleStore : orderId
  public string base64EncodedTransactionReceipt;  //appstore: transactionReceipt ; googleStore : purchase_data
}
