using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The chessman dictionary: every piece's data by id, kept on the device as ChessmanVersionData
/// under Constants.ChessmanVersionData. "chess/getDictionary" (version) gives the server's
/// ChessmanVersionData, or a null result when the version sent is the server's.
/// </summary>
public class ChessPostman {

	static ChessPostman mInstance;
	public static ChessPostman instance {
		get {
			if (mInstance == null) {
				mInstance = new ChessPostman();
			}
			return mInstance;
		}
	}

	ChessmanVersionData _versionData;

	/// <summary>
	/// Fetches the dictionary when the server's version differs from the one kept on the device,
	/// and keeps it.
	/// </summary>
	public void checkChessmanDictionaryVersion(Action onOK, APIPostman.OnFail onFail) {
		ChessmanVersionData local = DCIo.instance.readPersistentData<ChessmanVersionData>(Constants.ChessmanVersionData);
		if (local != null) {
			_versionData = local;
		}

		Hashtable parameters = new Hashtable();
		parameters.Add("int version", local == null ? -1 : local.version);

		APIPostman.instance.send<ChessmanVersionData>("chess/getDictionary", parameters, (ConnectionData<ChessmanVersionData> response) => {
			if (response.result != null) {
				_versionData = response.result;
				DCIo.instance.writePersistentData(Constants.ChessmanVersionData, _versionData);
			}
			onOK();
		}, onFail);
	}

	/// <summary>
	/// The dictionary fetched or kept on the device; null when there is none.
	/// </summary>
	public Dictionary<string, ChessmanData> getDictionary() {
		if (_versionData == null) {
			_versionData = DCIo.instance.readPersistentData<ChessmanVersionData>(Constants.ChessmanVersionData);
		}
		return _versionData == null ? null : _versionData.dictionary;
	}

	/// <summary>
	/// Forgets the dictionary, on the device too, so the next check fetches it again.
	/// </summary>
	public void clearDictionary() {
		_versionData = null;
		DCIo.instance.removePersistentData(Constants.ChessmanVersionData);
	}
}
