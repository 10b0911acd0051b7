using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The box's calls: "box/updateFavor" (displayId, favorChesspieces) saves the favourites, with code
/// 40203 when they don't match the player's box; "smelt/smelt" (chesspieces) and
/// "smelt/specialSmelt" (targetId, chesspieces) fuse pieces given by their _id, comma-joined, and
/// give the player data whose box ends with the new piece.
/// </summary>
public class BoxPostman {

	static BoxPostman mInstance;
	public static BoxPostman instance {
		get {
			if (mInstance == null) {
				mInstance = new BoxPostman();
			}
			return mInstance;
		}
	}

	/// <summary>
	/// Sends the favourites; once saved on the server they are kept as unchanged under "d_6".
	/// </summary>
	public void updateBoxFavor(BoxFavorData data, Action onOK, APIPostman.OnFail onFail) {
		Hashtable parameters = new Hashtable();
		parameters.Add("int displayId", data.displayId);
		parameters.Add("string favorChesspieces", data.toStringParam());

		APIPostman.instance.send<string>("box/updateFavor", parameters, (ConnectionData<string> response) => {
			data.isChanged = false;
			DCIo.instance.writePersistentData(Constants.BoxFavorData, data);
			onOK();
		}, onFail);
	}

	public void smeltChesspiece(List<BoxData.ChessData> materials, Action<PlayerData> onOK, APIPostman.OnFail onFail) {
		Hashtable parameters = new Hashtable();
		parameters.Add("string chesspieces", joinIds(materials));

		APIPostman.instance.send<PlayerData>("smelt/smelt", parameters, (ConnectionData<PlayerData> response) => {
			PlayerPostman.instance.updatePlayerData(response.result);
			onOK(PlayerPostman.instance.playerData);
		}, onFail);
	}

	public void requestSpecialSmelt(string targetId, List<BoxData.ChessData> materials, Action<PlayerData> onOK, APIPostman.OnFail onFail) {
		Hashtable parameters = new Hashtable();
		parameters.Add("string targetId", targetId);
		parameters.Add("string chesspieces", joinIds(materials));

		APIPostman.instance.send<PlayerData>("smelt/specialSmelt", parameters, (ConnectionData<PlayerData> response) => {
			PlayerPostman.instance.updatePlayerData(response.result);
			onOK(PlayerPostman.instance.playerData);
		}, onFail);
	}

	string joinIds(List<BoxData.ChessData> pieces) {
		List<string> ids = new List<string>();
		for (int i = 0; i < pieces.Count; ++i) {
			ids.Add(pieces[i]._id);
		}
		return string.Join(",", ids.ToArray());
	}
}
