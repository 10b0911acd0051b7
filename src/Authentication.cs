using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player's account, its token and the server's clock. The account is a client id and a key
/// kept through DCIo under Constants.ClientId and Constants.Keyfile; the token, asked for with
/// them, goes with every later request (APIPostman). The server's replies:
/// "auth/getServerSetting" gives ServerSettingData; "auth/getToken" (clientId, key) gives
/// {"token"}, or errorCode NoAccount for an account the server doesn't know; "auth/createAccount"
/// (playerName, loginKey) and "auth/transfer" (displayId, transferCode) give
/// {"clientId", "key", "token"}.
/// </summary>
public class Authentication : IAuth {

	static Authentication mInstance;
	public static Authentication instance {
		get {
			if (mInstance == null) {
				mInstance = new Authentication();
			}
			return mInstance;
		}
	}

	ServerSettingData _serverSetting;
	string _token;

	/// <summary>
	/// The token of the account's session, null until requestToken, createAccount or
	/// requestTransfer got one.
	/// </summary>
	public string token {
		get {
			return _token;
		}
	}

	/// <summary>
	/// Now in UTC on the server's clock; the device's clock until the server settings came.
	/// </summary>
	public DateTime getNow() {
		if (_serverSetting == null) {
			return DateTime.UtcNow;
		}
		return _serverSetting.getNow();
	}

	public ServerSettingData getServerSetting() {
		return _serverSetting;
	}

	public void requestServerSetting(Action<ServerSettingData> onOK, APIPostman.OnFail onFail) {
		APIPostman.instance.send<ServerSettingData>("auth/getServerSetting", new Hashtable(), (ConnectionData<ServerSettingData> response) => {
			_serverSetting = response.result;
			_serverSetting.initAfterDownload();
			onOK(_serverSetting);
		}, onFail);
	}

	public bool isAccountExist() {
		return !string.IsNullOrEmpty(getClientId()) && !string.IsNullOrEmpty(getKey());
	}

	/// <summary>
	/// Asks for the account's token; yield the returned coroutine, then result["response"] holds
	/// the ConnectionData&lt;Dictionary&lt;string, string&gt;&gt; of the reply.
	/// </summary>
	public Coroutine requestToken(Hashtable result) {
		return ServerConnection.instance.StartCoroutine(_requestToken(result));
	}

	IEnumerator _requestToken(Hashtable result) {
		Hashtable parameters = new Hashtable();
		parameters.Add("string clientId", getClientId());
		parameters.Add("string key", getKey());

		APIPostman postman = APIPostman.instance;
		yield return ServerConnection.instance.sendRequest<Dictionary<string, string>>(postman.getUrl("auth/getToken"), postman.getForm(parameters), result);

		ConnectionData<Dictionary<string, string>> response = result["response"] as ConnectionData<Dictionary<string, string>>;
		if (response.errorCode == ServerConnection.ErrorCode.OK) {
			_token = response.result["token"];
		}
	}

	public void createAccount(string name, string loginKey, Action onOK, APIPostman.OnFail onFail) {
		Hashtable parameters = new Hashtable();
		parameters.Add("string playerName", name);
		parameters.Add("string loginKey", loginKey);

		APIPostman.instance.send<Dictionary<string, string>>("auth/createAccount", parameters, (ConnectionData<Dictionary<string, string>> response) => {
			saveAccount(response.result);
			onOK();
		}, onFail);
	}

	/// <summary>
	/// Moves the account of displayId to this device with its transfer code; onOK gets the token.
	/// </summary>
	public void requestTransfer(string displayId, string transferCode, Action<string> onOK, APIPostman.OnFail onFail) {
		Hashtable parameters = new Hashtable();
		parameters.Add("string displayId", displayId);
		parameters.Add("string transferCode", transferCode);

		APIPostman.instance.send<Dictionary<string, string>>("auth/transfer", parameters, (ConnectionData<Dictionary<string, string>> response) => {
			saveAccount(response.result);
			onOK(_token);
		}, onFail);
	}

	/// <summary>
	/// Forgets the account and its token on this device.
	/// </summary>
	public void reset() {
		removeKey();
		DCIo.instance.removePersistentData(Constants.ClientId);
		_token = null;
	}

	void saveAccount(Dictionary<string, string> account) {
		DCIo.instance.writePersistentString(Constants.ClientId, account["clientId"]);
		saveKey(account["key"]);
		_token = account["token"];
	}

	#region IAuth

	public string getKey() {
		return DCIo.instance.readPersistentString(Constants.Keyfile);
	}

	public void saveKey(string key) {
		DCIo.instance.writePersistentString(Constants.Keyfile, key);
	}

	public void removeKey() {
		DCIo.instance.removePersistentData(Constants.Keyfile);
	}

	public string getClientId() {
		return DCIo.instance.readPersistentString(Constants.ClientId);
	}

	#endregion
}
