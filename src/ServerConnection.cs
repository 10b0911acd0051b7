/*
 * A lazily created, scene-persistent MonoBehaviour that sends HTTP requests with Unity's WWW and
 * turns each reply into a ConnectionData<T>. One form takes a callback; the other returns a
 * yieldable Coroutine that writes the reply into a caller's Hashtable under "response". Both
 * classify replies the same way. A STATUS header without "200" gives Status503 or ConnectionError.
 * A non-empty WWW error gives ConnectionError. Otherwise the body is parsed as JSON, and a parse
 * failure becomes ParsingError.
 */
using UnityEngine;
using System.Collections;
using System;

public class ServerConnection : DCBase {

	public enum ErrorCode {
		OK = 0,
		Unknown = 1,
		ParsingError = 2,
		ConnectionError = 3,
		Status503 = 4,
		NoAccount = 5,
		PassFail = 6,
		TokenExpired = 7,
		NeedUpdateClient = 8,
	}

	static ServerConnection mInstance;
	public static ServerConnection instance {
		get {
			if (mInstance == null) {
				GameObject go = new GameObject("Server Connection");
				mInstance = go.AddComponent<ServerConnection>();
				// Coroutines need a live MonoBehaviour, so the host object is kept across scene
				// loads.
				DontDestroyOnLoad(go);
			}
			return ServerConnection.mInstance;
		}
	}

	/// <summary>
	/// Examples: (90001, "90001") → true, (90001, "90002") → false, and "abc" or null → false,
	/// because TryParse fails.
	/// </summary>
	public static bool MatchErrorCode(int code, string strCode) {
		int _code = -1;

		if (int.TryParse(strCode, out _code)) {
			return code == _code;
		} else {
			return false;
		}
	}

	public void sendRequest<T>(string url, WWWForm form, Action<ConnectionData<T>> callback) {
		StartCoroutine(_sendRequest(url, form, callback));
	}

	public Coroutine sendRequest<T>(string url, WWWForm form, Hashtable result) {
		return StartCoroutine(_sendRequest<T>(url, form, result));
	}

	IEnumerator _sendRequest<T>(string url, WWWForm form, Action<ConnectionData<T>> callback) {
		WWW request;
		// With no form, WWW sends a GET; with a form, it sends a POST.
		if (object.ReferenceEquals(form, null)) {
			request = new WWW(url);
		} else {
			request = new WWW(url, form);
		}

		yield return request;
		// The status header is checked before request.error. "HTTP/1.1 503 ..." maps to Status503,
		// while "HTTP/1.1 404 ..." maps to ConnectionError with an empty message.
		if (!object.ReferenceEquals(request.responseHeaders, null) && request.responseHeaders.ContainsKey("STATUS") && !request.responseHeaders["STATUS"].Contains("200")) {
			if (request.responseHeaders["STATUS"].Contains("503")) {
				performCallback(ErrorCode.Status503, string.Empty, callback);
			} else {
				performCallback(ErrorCode.ConnectionError, string.Empty, callback);
			}
		} else if (string.IsNullOrEmpty(request.error)) {

			performCallback(ErrorCode.OK, request.text, callback);
		} else {
			performCallback(ErrorCode.ConnectionError, request.error, callback);
		}

		yield return null;
	}

	IEnumerator _sendRequest<T>(string url, WWWForm form, Hashtable result) {
		WWW request;
		if (object.ReferenceEquals(form, null)) {
			request = new WWW(url);
		} else {
			request = new WWW(url, form);
		}

		yield return request;
		// When result is null the request is still sent and awaited, but nothing is recorded.
		if (!object.ReferenceEquals(result, null)) {
			if (request.responseHeaders.ContainsKey("STATUS") && !request.responseHeaders["STATUS"].Contains("200")) {
				if (request.responseHeaders["STATUS"].Contains("503")) {
					result["response"] = toConnectionData<T>(ErrorCode.Status503, string.Empty);
				} else {
					result["response"] = toConnectionData<T>(ErrorCode.ConnectionError, string.Empty);
				}
			} else if (string.IsNullOrEmpty(request.error)) {
				// The caller reads result["response"] after yielding the Coroutine returned by
				// sendRequest.
				result["response"] = toConnectionData<T>(ErrorCode.OK, request.text);
			} else {
				result["response"] = toConnectionData<T>(ErrorCode.ConnectionError, request.error);
			}
		}
	}

	void performCallback<T>(ErrorCode errorCode, string result, Action<ConnectionData<T>> callback) {
		if (!object.ReferenceEquals(callback, null)) {
			ConnectionData<T> data = toConnectionData<T>(errorCode, result);
			callback(data);
		}
	}

	ConnectionData<T> toConnectionData<T>(ErrorCode errorCode, string text) {
		ConnectionData<T> data = null;

		if (errorCode == ErrorCode.OK) {
			// Only OK replies are parsed. An exception from json2Data becomes ParsingError with
			// code "0000" and the exception's message.
			try {
				data = ConnectionData<T>.json2Data(text);


			} catch (Exception e) {
				data = new ConnectionData<T>();
				data.errorCode = ErrorCode.ParsingError;
				data.code = "0000";
				data.errorMessage = e.Message;
			}
		} else {
			// For transport errors the server code stays null and the message carries WWW's error
			// text, or is empty for status failures.
			data = new ConnectionData<T>();
			data.errorCode = errorCode;
			data.code = null;
			data.errorMessage = text;
		}

		return data;
	}
}
