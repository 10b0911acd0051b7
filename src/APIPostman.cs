using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Sends the game's API calls to the server. The base URL is the environment variable
/// GAME_SERVER_URL, else Constants.ServerURL, and the path follows it, e.g. "player/addStamina".
/// Each parameter key is "type name", e.g. "string playerName", and goes as the POST form field
/// name with its value as text (null as ""); the account's token goes as the field "token". The
/// reply is a ConnectionData envelope: errorCode OK calls onOK with it, any other code calls onFail
/// with errorCode, code and errorMessage.
/// </summary>
public class APIPostman {

	public delegate void OnFail(ServerConnection.ErrorCode errorCode, string code, string errorMessage);

	static APIPostman mInstance;
	public static APIPostman instance {
		get {
			if (mInstance == null) {
				mInstance = new APIPostman();
			}
			return mInstance;
		}
	}

	/// <summary>
	/// The server's base URL joined with path, e.g. "http://127.0.0.1:8080/" and "auth/getToken".
	/// </summary>
	public string getUrl(string path) {
		string baseUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (string.IsNullOrEmpty(baseUrl)) {
			baseUrl = Constants.ServerURL;
		}
		return baseUrl.TrimEnd('/') + "/" + path;
	}

	/// <summary>
	/// The form of the parameters: the key "int version" with 3 gives the field "version" = "3".
	/// The token is added when the account has one.
	/// </summary>
	public WWWForm getForm(Hashtable parameters) {
		WWWForm form = new WWWForm();
		foreach (DictionaryEntry entry in parameters) {
			string key = (string)entry.Key;
			form.AddField(key.Substring(key.IndexOf(' ') + 1), Convert.ToString(entry.Value));
		}
		string token = Authentication.instance.token;
		if (!string.IsNullOrEmpty(token)) {
			form.AddField("token", token);
		}
		return form;
	}

	public void send<T>(string path, Hashtable parameters, Action<ConnectionData<T>> onOK, OnFail onFail) {
		ServerConnection.instance.sendRequest<T>(getUrl(path), getForm(parameters), (ConnectionData<T> response) => {
			if (response.errorCode == ServerConnection.ErrorCode.OK) {
				onOK(response);
			} else if (onFail != null) {
				onFail(response.errorCode, response.code, response.errorMessage);
			}
		});
	}
}
