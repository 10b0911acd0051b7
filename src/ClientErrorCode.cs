/*
 * Holds string error codes for client-side failures and splices a localized error-code phrase into
 * a message template.
 */
using UnityEngine;

public class ClientErrorCode
{
	//code 0
	public const string ParsingFail = "0000";
	public const string ConnectFail = null;

	public const string NoTutorialData = "0011";

	//---------------------------------------------------------------------
	// GooglePlay
	//---------------------------------------------------------------------
	public const string GooglePlayQueryInventoryFail = "0020";
	public const string GooglePlayDeveloperError = "0021";	
	public const string GooglePlayPurchaseError = "0022";
	public const string GooglePlayItemAlreadyOwned = "0023";
	public const string GooglePlayDevelopPayloadError = "0024";

	//---------------------------------------------------------------------
	// methods
	//---------------------------------------------------------------------
	public static string replaceErrorCode(string originalMessage, string code) {
		DCLocalization l = DCLocalization.instance;
		// A null or empty code, including ConnectFail, which is null, just strips the
		// {error_code_format} placeholder, so no code text shows.
		if (string.IsNullOrEmpty(code)) {
			return originalMessage.Replace("{error_code_format}", string.Empty);
		}
		// The localized format gets the code in its {code} token, and that phrase replaces the
		// placeholder in originalMessage.
		string ecf = l.Get("error_code_format").Replace("{code}", code);
		return originalMessage.Replace("{error_code_format}", ecf);
	}
}
