/*
 * A lazily created singleton for tutorial-step requests. Most success handlers first push the
 * returned player data into PlayerPostman and then call onSuccess, so callbacks read updated
 * state. requestTryPoke instead hands back only a chess id string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialPostman {

	static TutorialPostman mInstance;
	public TutorialPostman() {

	}

	public static TutorialPostman instance {
		get {
			if (mInstance == null) {
				mInstance = new TutorialPostman();
			}
			return mInstance;
		}
	}



	//
	// Request
	//
	public void finishTutorial(int tutorialIndex, System.Action<RewardData> onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		// The index is sent under the "finishedIndex" key.
		param.Add("int finishedIndex", tutorialIndex);

		APIPostman.instance.send<PlayerAndRewardData>("player/finishTutorial", param, (ConnectionData<PlayerAndRewardData> response) => {
			PlayerPostman.instance.updatePlayerData(response.result.player);

			// Only the reward goes to the callback, because the player part has already been
			// applied.
			onSuccess(response.result.reward);
		}, onFail);
	}


	public void requestSetFirstLeader(string leaderId, System.Action<PlayerData> onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		param.Add("string leaderId", leaderId);

		APIPostman.instance.send<PlayerData>("player/setFirstLeader", param, (ConnectionData<PlayerData> response) => {

			PlayerPostman.instance.updatePlayerData(response.result);

			// The callback receives whatever PlayerPostman holds after the update, not
			// response.result directly.
			onSuccess(PlayerPostman.instance.playerData);
		}, onFail);
	}

	public void requestTryPoke(System.Action<string> onSuccess, APIPostman.OnFail onFail) {

		Hashtable param = new Hashtable();

		APIPostman.instance.send<Dictionary<string, string>>("player/tryFirstPoke", param, (ConnectionData<Dictionary<string, string>> response) => {

			// A null result or a missing "chessId" is logged and reported as "0". This way
			// onSuccess runs on every successful response, and callers must treat "0" as "no id".
			if (response.result != null && response.result.ContainsKey("chessId")) {
				onSuccess(response.result["chessId"]);
			} else {
				Debug.LogError("[TutorialPostman][requestTryPoke] No chessId sent from server");
				onSuccess("0");
			}
		}, onFail);
	}

	public void requestKeepPoke(System.Action<PlayerData> onSuccess, APIPostman.OnFail onFail) {

		Hashtable param = new Hashtable();

		APIPostman.instance.send<PlayerData>("player/keepFirstPoke", param, (ConnectionData<PlayerData> response) => {

			PlayerPostman.instance.updatePlayerData(response.result);

			// As in requestSetFirstLeader, the callback gets PlayerPostman's player data after the
			// update.
			onSuccess(PlayerPostman.instance.playerData);
		}, onFail);
	}

}
